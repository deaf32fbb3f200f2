using System.Collections.Generic;
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Disks of one kind (bus, controller, media type) that a pool can be built on.
    /// </summary>
    public class TargetDevicesInfo
    {
        public IReadOnlyCollection<StoragePhysicalDisk> Disks { get; set; }

        public MediaType MediaType { get; set; }

        public string SlotNumber { get; set; }

        public string ControllerId { get; set; }
    }

    /// <summary>
    /// The layouts an existing pool may be changed to, with the disks that may be added to it.
    /// </summary>
    public class PoolAvailableConfiguration
    {
        public string NodeId { get; set; }

        public string PoolId { get; set; }

        public TargetDevicesInfo TargetDevicesInfo { get; set; }

        public IEnumerable<AvailablePoolLayout> AvailablePoolLayouts { get; set; }
    }

    /// <summary>
    /// One pool profile offered for a disk set.
    /// </summary>
    public class PoolAvailableConfigurationAvailability
    {
        public string ProfileId { get; set; }

        public PoolProfileType ProfileType { get; set; }

        public string NodeId { get; set; }

        public TargetDevicesInfo TargetDevicesInfo { get; set; }

        public IEnumerable<AvailablePoolLayout> AvailablePoolLayouts { get; set; }

        public SuggestedPoolLayout SuggestedPoolLayout { get; set; }

        public bool Disabled { get; set; }

        public bool Suggested { get; set; }
    }

    public class AvailabilityProfilesInfo
    {
        public IEnumerable<PoolAvailableConfigurationAvailability> AvailableProfiles { get; set; }
    }

    /// <summary>
    /// What a profile allows on a disk set and whether it is the recommended one.
    /// </summary>
    public class ProfilesConfigurationRules
    {
        public SuggestedPoolLayout SuggestedPoolLayout { get; set; }

        public bool IsRecommended { get; set; }
    }

    public class SuggestedPoolLayout
    {
        public IEnumerable<PoolType> AllowedPoolTypes { get; set; }

        public IReadOnlyCollection<SuggestedRules> SuggestedRules { get; set; }

        public IEnumerable<string> AvailableDisks { get; set; }
    }

    public class SuggestedRules
    {
        public IReadOnlyCollection<PoolType> AllowedPoolTypes { get; set; }

        public int NumberDisksInGroup { get; set; }

        public int GroupSize { get; set; }

        public bool ModificationAvailability { get; set; }
    }
}
