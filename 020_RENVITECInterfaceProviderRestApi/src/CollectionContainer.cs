/*
 * Pairs a sequence of rows with a resource id and a count of those rows for serialization as a
 * table payload.
 */
using LanroLia.Common.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models
{
#pragma warning disable SA1600
    /// <summary>
    /// Container for prepared table date.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CollectionContainer<T> : ModelObject
    {
        /// <summary>
        /// Exposes the base Id, which the constructor sets from resourceId.
        /// </summary>
        [DataMember(Name = "resource_id")]
        public string ResourceId => this.Id;
        [DataMember(Name = "allElementsCount")]
        public int ElementsCount { get; private set; }
        [DataMember(Name = "rows")]
        public IEnumerable<T> Collection { get; private set; }

        public CollectionContainer(IEnumerable<T> collection, string resourceId)
            : base(resourceId)
        {
            // Count() enumerates the collection once here; the sequence is then stored as given,
            // so a lazy query runs again when serialized and a null collection throws
            // ArgumentNullException.
            ElementsCount = collection.Count();
            Collection = collection;
        }
    }
#pragma warning restore SA1600
}
