/*
 * Describes the access modes one named resource grants, as a data contract whose wire names are
 * resourceName and accessMode.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement
{
#pragma warning disable SA1600
    /// <summary>
    /// Access modes for one named resource.
    /// </summary>
    [DataContract]
    public class Permissions
    {
        [DataMember(Name = "resourceName")]
        public string ResourceName { get; set; }

        /// <summary>
        /// The wire name is singular although it holds a list of modes.
        /// </summary>
        [DataMember(Name = "accessMode")]
        public IEnumerable<AccessType> AccessModes { get; set; }
    }
#pragma warning restore SA1600
}
