/*
 * One suggested layout rule: the allowed pool types, the number of disks per group, the number of
 * groups, and whether the user may modify it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles
{
    [DataContract]
    public class SuggestedRules
    {
        [DataMember(Name = "allowedPoolTypes")]
        public IReadOnlyCollection<PoolType> AllowedPoolTypes { get; set; }

        [DataMember(Name = "numberOfDisksInGroup")]
        public int NumberDisksInGroup { get; set; }

        /// <summary>
        /// Serialized under numberOfGroups, so clients read this value as a count of groups
        /// whatever the property name says.
        /// </summary>
        [DataMember(Name = "numberOfGroups")]
        public int GroupSize { get; set; }

        [DataMember(Name = "modificationAvailability")]
        public bool ModificationAvailability { get; set; }
    }
}
