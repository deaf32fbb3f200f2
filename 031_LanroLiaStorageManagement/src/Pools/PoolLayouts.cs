using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Host;

namespace LanroLia.Storage.Management.Pools
{
    /// <summary>
    /// The MD RAID and ZFS pool layouts of the host storage: the tool level of each pool type and the number of
    /// disks it takes. The layouts offered are those the node's free disks can build.
    /// </summary>
    internal class PoolLayouts : IStoragePoolsAvailableConfigurator
    {
        private static readonly (PoolType Type, string Level, int MinDisks, int MaxDisks, Func<int, int> DataDisks)[] Layouts =
        {
            (PoolType.MDADM_RAID_0, "0", 2, int.MaxValue, n => n), (PoolType.MDADM_RAID_1, "1", 2, 2, n => 1),
            (PoolType.MDADM_RAID_5, "5", 3, int.MaxValue, n => n - 1), (PoolType.MDADM_RAID_6, "6", 4, int.MaxValue, n => n - 2),
            (PoolType.MDADM_RAID_10, "10", 4, int.MaxValue, n => n / 2),
            (PoolType.ZFS_Stripe, "", 1, int.MaxValue, n => n), (PoolType.ZFS_Mirror, "mirror", 2, int.MaxValue, n => 1),
            (PoolType.ZFS_RAIDZ, "raidz", 3, int.MaxValue, n => n - 1), (PoolType.ZFS_RAIDZ2, "raidz2", 4, int.MaxValue, n => n - 2),
            (PoolType.ZFS_RAIDZ3, "raidz3", 5, int.MaxValue, n => n - 3)
        };

        private readonly IHostStorage _hostStorage;

        public PoolLayouts(IHostStorage hostStorage)
        {
            _hostStorage = hostStorage;
        }

        public static int MdLevel(PoolType poolType) => int.Parse(Layouts.First(l => l.Type == poolType).Level);
        public static string ZfsLevel(PoolType poolType) => Layouts.First(l => l.Type == poolType).Level;
        public static PoolType MdPoolType(string level) => Layouts.First(l => l.Type.ToString().StartsWith("MDADM") && l.Level == level).Type;
        public static PoolType ZfsPoolType(string level) => Layouts.First(l => l.Type.ToString().StartsWith("ZFS") && l.Level == level.Replace("raidz1", "raidz")).Type;

        /// <summary>
        /// Null when the pool type takes that many disks, else the error; RAID 10 takes an even number.
        /// </summary>
        public static string CheckDisksCount(PoolType poolType, int disks)
        {
            if (!Layouts.Any(l => l.Type == poolType))
                return $"Pool type {poolType} is not supported by the host storage.";
            var layout = Layouts.First(l => l.Type == poolType);
            return disks < layout.MinDisks || disks > layout.MaxDisks || poolType == PoolType.MDADM_RAID_10 && disks % 2 != 0
                ? $"Pool type {poolType} takes {layout.MinDisks}{(layout.MaxDisks == int.MaxValue ? " or more" : "")} disks, {disks} given."
                : null;
        }

        /// <summary>
        /// The capacity N disks of size S give in the layout, summed over the groups the disks are split into.
        /// </summary>
        public long CalculateRawCapacity(PoolType poolType, long S, int N, int number_of_groups)
        {
            int groups = Math.Max(number_of_groups, 1);
            return groups * Layouts.First(l => l.Type == poolType).DataDisks(N / groups) * S;
        }

        public StoragePoolsAvailableConfigurations GetPoolsAvailableConfigurations()
        {
            _hostStorage.UpdateStorageInfoAsync().GetAwaiter().GetResult();
            int freeDisks = _hostStorage.PhysicalDisks.Count(d => !d.Used && !d.IsSystem);
            return new StoragePoolsAvailableConfigurations
            {
                AvailablePoolLayouts = Layouts.Where(l => l.MinDisks <= freeDisks).Select(l => new AvailablePoolLayout
                {
                    Type = l.Type, MinNumberOfDisks = l.MinDisks, MaxNumberOfDisks = Math.Min(l.MaxDisks, freeDisks), HotSpareOptAvailable = l.MinDisks < freeDisks,
                    ExtendingMethods = new ExtendingMethods { AddingDiskOptAvailable = l.Type != PoolType.MDADM_RAID_1 }
                }).ToList()
            };
        }
    }
}
