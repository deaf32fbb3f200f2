/*
 * Describes one profile entry listed by AvailabilityProfilesInfo: its id and type, target device
 * info, allowed layouts, an optional suggested layout, and Disabled and Suggested flags. It shares
 * the targetDevicesInfo and availablePoolLayouts keys with PoolProfile.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles
{
    [DataContract]
    public class PoolProfileAvailability: ModelObject
    {
        [DataMember(Name = "profileId", IsRequired = true)]
        public string ProfileId { get; set; }

        /// <summary>
        /// The profile type enum is written under the profileName key and, like profileId, must be
        /// present on input.
        /// </summary>
        [DataMember(Name = "profileName", IsRequired = true)]
        public PoolProfileType ProfileType { get; set; }

        [DataMember(Name = "targetDevicesInfo", IsRequired = false)]
        public TargetDevicesInfo TargetDevicesInfo { get; set; }

        [DataMember(Name = "availablePoolLayouts")]
        public IReadOnlyCollection<AvailablePoolLayout> AvailablePoolLayouts { get; set; }

        [DataMember(Name = "suggestedPoolLayout", IsRequired = false)]
        public SuggestedPoolLayout SuggestedPoolLayout { get; set; }
        
        [DataMember(Name = "disabled")]
        public bool Disabled { get; set; }

        [DataMember(Name = "suggested")]
        public bool Suggested { get; set; }
    }
}
