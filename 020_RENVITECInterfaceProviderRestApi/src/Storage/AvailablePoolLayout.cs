/*
 * Plain data contract with no logic, written under snake_case keys. It groups the limits for one
 * pool type into nested objects for groups, space and extension options.
 */
using System.Runtime.Serialization;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    /// <summary>
    /// Limits for one pool type; MinNumberOfDisks and MaxNumberOfDisks bound the disk count chosen
    /// by the client.
    /// </summary>
    [DataContract]
    public class AvailablePoolLayout
    {
        /// <summary>
        /// Names the pool type that every other limit in this object applies to.
        /// </summary>
        [DataMember(Name = "type")]
        public PoolType Type { get; set; }
        
        [DataMember(Name = "min_number_of_disks")]
        public int MinNumberOfDisks { get; set; }
        
        [DataMember(Name = "max_number_of_disks")]
        public int MaxNumberOfDisks { get; set; }
        
        /// <summary>
        /// Only a yes/no flag; the maximum hot spare counts are carried in GroupsSettings.
        /// </summary>
        [DataMember(Name = "hot_spare_opt_available")]
        public bool HotSpareOptAvailable { get; set; }

        [DataMember(Name = "groups_settings")] 
        public GroupsSettings GroupsSettings { get; set; }

        [DataMember(Name = "space_settings")] 
        public SpaceSettings SpaceSettings { get; set; }

        [DataMember(Name = "extending_methods")]
        public ExtendingMethods ExtendingMethods { get; set; }
    }
}
