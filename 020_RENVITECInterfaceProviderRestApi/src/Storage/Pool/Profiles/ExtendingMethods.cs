/*
 * Three boolean flags, under snake_case and camelCase keys, for extending a pool by adding disks,
 * by adding groups, or by removing a hot spare disk.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles
{
    [DataContract]
    public class ExtendingMethods
    {
        [DataMember(Name = "adding_disk_opt_available")]
        public bool AddingDiskOptAvailable { get; set; }
        
        [DataMember(Name = "adding_groups_opt_available")]
        public bool AddingGroupsOptAvailable { get; set; }

        [DataMember(Name = "removeHotSpareDiskOptAvailable")]
        public bool RemoveHotSpareDiskOptAvailable { get; set; }
    }
}
