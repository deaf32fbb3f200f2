/*
 * Group layout limits for a pool profile: whether the group count can be chosen, the minimum group
 * count, bounds on disks per group, optional pool types to switch to, and optional hot spare caps.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles
{
    [DataContract]
    public class GroupsSettings
    {
        [DataMember(Name = "number_of_groups_opt_available")]
        public bool NumberOfGroupsOptAvailable { get; set; }

        [DataMember(Name = "min_number_of_groups")] 
        public int MinNumberOfGroups { get; set; }

        [DataMember(Name = "maxDisksInGroup")]
        public int MaxDisksInGroup { get; set; }

        [DataMember(Name = "minDisksInGroup")]
        public int MinDisksInGroup { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore makes Json.NET leave this key out when it is null, unlike the
        /// two hot spare caps below, which are written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "switch_to_stripe")]
        public PoolType? SwitchToStripe { get; set; }
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DataMember(Name = "switch_to_flat")]
        public PoolType? SwitchToFlat { get; set; }

        /// <summary>
        /// DataMember Name fixes the JSON key, so renaming the property leaves the wire name
        /// unchanged.
        /// </summary>
        [DataMember(Name = "maxHotSpareNumberLessThen12Disks")]
        public int? MaxHotSpareNumberLessThan12Disks { get; set; }

        [DataMember(Name = "maxHotSpareNumberMoreThan11Disks")]
        public int? MaxHotSpareNumberMoreThan11Disks { get; set; }
    }
}
