using LanroLia.Storage.Management.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Works out, for one set of disks of the same kind, which pool types each profile suggests:
    /// better redundancy keeps two parity disks (or a mirror on fewer disks), high capacity one
    /// parity disk, performance stripes (mirrored stripes from four disks on). A profile that does
    /// not apply to the disks (hardware RAID on plain disks and the reverse, single disk on more
    /// than one disk, CSAL on disks off the NVMe bus) has no rules.
    /// </summary>
    internal class PoolProfilesConfigurator : IPoolProfilesConfigurator
    {
        private static readonly Dictionary<PoolProfileType, (PoolType[] Types, int MinDisks, bool EvenDisks)[]> ProfileLayouts = new()
        {
            [PoolProfileType.BetterRedundancy] = new[] { (new[] { PoolType.MDADM_RAID_6, PoolType.ZFS_RAIDZ2 }, 4, false), (new[] { PoolType.MDADM_RAID_1, PoolType.ZFS_Mirror }, 2, false) },
            [PoolProfileType.HighCapacity] = new[] { (new[] { PoolType.MDADM_RAID_5, PoolType.ZFS_RAIDZ }, 3, false) },
            [PoolProfileType.Performance] = new[] { (new[] { PoolType.MDADM_RAID_10, PoolType.ZFS_Stripped_Mirror }, 4, true), (new[] { PoolType.MDADM_RAID_0, PoolType.ZFS_Stripe }, 2, false) },
            [PoolProfileType.SingleDisk] = new[] { (new[] { PoolType.SINGLE_DISK_NO_RESILIENCY, PoolType.ZFS_Stripe }, 1, false) },
            [PoolProfileType.CSAL] = new[] { (new[] { PoolType.CSAL_RAID_0, PoolType.CSAL_CONCAT }, 1, false) },
            [PoolProfileType.HardwareRAID] = new[] { (new[] { PoolType.HW_RAID, PoolType.HW_RAID0, PoolType.HW_RAID1, PoolType.HW_RAID5, PoolType.HW_RAID6, PoolType.HW_RAID10, PoolType.HW_RAID50, PoolType.HW_RAID60 }, 1, false) }
        };

        private readonly IReadOnlyCollection<StoragePhysicalDisk> _disks;

        private readonly bool _hardwareRaid;

        public PoolProfilesConfigurator(IReadOnlyCollection<StoragePhysicalDisk> suggestedDisks)
        {
            _disks = suggestedDisks ?? new List<StoragePhysicalDisk>();
            _hardwareRaid = _disks.Count > 0 && _disks.All(d => d.HardwareRaid);
        }

        public ProfilesConfigurationRules GetConfigurationRulesForProfile(PoolProfileType profileType)
        {
            if (!IsApplicable(profileType))
            {
                return null;
            }

            var availableDisks = _disks.Select(d => d.Id).ToList();
            if (profileType == PoolProfileType.Manual)
            {
                return new ProfilesConfigurationRules
                {
                    SuggestedPoolLayout = new SuggestedPoolLayout
                    {
                        AllowedPoolTypes = Enum.GetValues<PoolType>().Where(p => p != PoolType.UNKNOWN).ToList(),
                        SuggestedRules = new List<SuggestedRules>(),
                        AvailableDisks = availableDisks
                    }
                };
            }

            // The layouts the disk count can build, in the profile's order of preference.
            var rules = ProfileLayouts[profileType]
                .Where(l => _disks.Count >= l.MinDisks && (!l.EvenDisks || _disks.Count % 2 == 0))
                .Select(l => new SuggestedRules
                {
                    AllowedPoolTypes = l.Types,
                    NumberDisksInGroup = _disks.Count,
                    GroupSize = 1,
                    ModificationAvailability = true
                }).ToList();

            return new ProfilesConfigurationRules
            {
                SuggestedPoolLayout = new SuggestedPoolLayout
                {
                    AllowedPoolTypes = rules.SelectMany(r => r.AllowedPoolTypes).ToList(),
                    SuggestedRules = rules,
                    AvailableDisks = rules.Any() ? availableDisks : new List<string>()
                },
                IsRecommended = rules.Any() && IsRecommended(profileType)
            };
        }

        private bool IsApplicable(PoolProfileType profileType)
        {
            switch (profileType)
            {
                case PoolProfileType.HardwareRAID:
                    return _hardwareRaid;
                case PoolProfileType.SingleDisk:
                    return !_hardwareRaid && _disks.Count == 1;
                case PoolProfileType.CSAL:
                    return !_hardwareRaid && _disks.Count > 0
                        && _disks.All(d => d.BusProtocol?.Equals("nvme", StringComparison.InvariantCultureIgnoreCase) ?? false);
                default:
                    return !_hardwareRaid;
            }
        }

        /// <summary>
        /// Hardware RAID disks get their own profile, a single disk the single disk profile, and
        /// more disks the better redundancy profile.
        /// </summary>
        private bool IsRecommended(PoolProfileType profileType)
        {
            if (_hardwareRaid)
            {
                return profileType == PoolProfileType.HardwareRAID;
            }

            return profileType == (_disks.Count == 1 ? PoolProfileType.SingleDisk : PoolProfileType.BetterRedundancy);
        }
    }
}
