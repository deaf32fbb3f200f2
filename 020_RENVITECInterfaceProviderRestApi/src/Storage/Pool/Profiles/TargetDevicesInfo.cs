/*
 * Plain data contract with no logic, filled from camelCase keys; none of its three members is
 * marked required.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles
{
    /// <summary>
    /// Identifies the target disks by slot, media type and disk ids.
    /// </summary>
    [DataContract]
    public class TargetDevicesInfo
    {
        [DataMember(Name = "slotNumber")]
        public string SlotNumber { get; set; }

        [DataMember(Name = "mediaType")]
        public MediaType MediaType { get; set; }

        /// <summary>
        /// The key is spelled disksIds. The member is a read-only collection interface, so code
        /// holding this object cannot add ids through it.
        /// </summary>
        [DataMember(Name = "disksIds")]
        public IReadOnlyCollection<string> DisksIds { get; set; }
    }
}
