/*
 * Adds paging metadata to CollectionContainer. allElementsCount counts only the rows handed in for
 * this page, while totalRowCount is whatever the caller supplies, so with pageSize 20, pageNumber
 * 3 and 5 rows of 45 total, the payload shows 5 and 45.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models
{
#pragma warning disable SA1600
    [Serializable]
    [DataContract]
    public class CollectionPageContainer<T> : CollectionContainer <T>
    {
        [DataMember(Name = "pageSize")]
        public int PageSize { get; private set; }
        [DataMember(Name = "pageNumber")]
        public int PageNumber { get; private set; }
        [DataMember(Name = "totalRowCount")]
        public int TotalRowCount { get; private set; }

        /// <summary>
        /// Builds an empty page with no resource id; PageSize, PageNumber and TotalRowCount stay 0.
        /// </summary>
        public CollectionPageContainer()
            : base(Enumerable.Empty<T>(), string.Empty)
            {}

        public CollectionPageContainer(string resourceId)
            : base(Enumerable.Empty<T>(), resourceId)
        {}

        /// <summary>
        /// Stores the paging values as given; nothing here checks them against each other or
        /// against the row count.
        /// </summary>
        public CollectionPageContainer(IEnumerable<T> collection, 
                                       string resourceId,
                                       int pageSize, int pageNumber, int totalRowCount)
            : base(collection, resourceId)
        {
            PageSize = pageSize;
            PageNumber = pageNumber;
            TotalRowCount = totalRowCount;
        }
    }
#pragma warning restore SA1600
}
