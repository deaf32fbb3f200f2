/*
 * Finds volumes that have a matching counterpart on every node added so far. Callers first call
 * AddAppliance once per node. That call filters the node's volumes by protocol, claim state,
 * requested ID and free space, and stores the node's pools and disks. GetCompatibletVolumes then
 * joins each accepted volume with its pool and that pool's first disk into a VolumeInfo. It groups
 * these with a size-tolerant comparer and keeps only groups that span all nodes, returning the
 * matching volume IDs per node.
 */
using NLog;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using LanroLia.Storage.Management.DTO;
using MediaType = LanroLia.Storage.Management.DTO.MediaType;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.HA
{
    internal class CompatibleVolumeValidator
    {
        protected ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Accepted volumes per node ID. A node gets an entry on its first AddAppliance even if
        /// none of its volumes pass, and that node still counts toward the node total that
        /// GetCompatibletVolumes requires, so the result is then empty.
        /// </summary>
        private Dictionary<string, List<StorageVolume>> _nodeVolumes = new Dictionary<string, List<StorageVolume>>();
        /// <summary>
        /// Pools and physical disks per node ID, used by CreateVolumeInfo to find a volume's pool
        /// by name and that pool's first disk.
        /// </summary>
        private Dictionary<string, List<ApplianceStoragePool>> _nodePools = new Dictionary<string, List<ApplianceStoragePool>>();
        private Dictionary<string, List<StoragePhysicalDisk>> _nodeDisks = new Dictionary<string, List<StoragePhysicalDisk>>();

        public void AddAppliance(string nodeId, string volumeId, long requiredSizeBytes, List<StorageVolume> volumes, List<ApplianceStoragePool> pools, List<StoragePhysicalDisk> disks, DtoHaValidateProtocol protocol)
        {
            _logger.Info($"Add appliance [Id:{nodeId}, VolumeId: {volumeId}, RequiredSizeBytes {requiredSizeBytes}, protocol: {protocol}]");

            try
            {
                // Volumes are stored before pools and disks, so a failure here leaves the node
                // without pools and disks. A repeated nodeId appends more volumes to its existing
                // list; the pool Add then throws on the duplicate key, which is only logged, and
                // the first pools and disks stay.
                AddVolumes(nodeId, volumeId, requiredSizeBytes, volumes, protocol);
                _nodePools.Add(nodeId, pools);
                _nodeDisks.Add(nodeId, disks);
            }
            catch (Exception ex)
            {
                _logger.Error($"AddAppliance failed: [Error: {ex.Message}]");
                _logger.Debug($"AddAppliance failed: [Trace: {ex.StackTrace}]");
            }
        }

        public List<DtoCompatibleVolumes> GetCompatibletVolumes()
        {
            List<DtoCompatibleVolumes> result = new List<DtoCompatibleVolumes>();

            try
            {
                List<VolumeInfo> volumesInfos = new List<VolumeInfo>();
                foreach (KeyValuePair<string, List<StorageVolume>> nodeVolumes in _nodeVolumes)
                {
                    foreach (StorageVolume volume in nodeVolumes.Value)
                    {
                        volumesInfos.Add(CreateVolumeInfo(nodeVolumes.Key, volume));
                    }
                }

                // The comparer's constant hash puts every VolumeInfo in one bucket, so grouping is
                // decided by Equals alone, each item being compared with the first item of each
                // group so far. Id, Name and free space take no part in matching.
                IEnumerable<IGrouping<VolumeInfo, VolumeInfo>> volumesGroup = volumesInfos.GroupBy(v => v, new VolumeInfoComparer(_logger));

                List<CompatibleVolumesId> volumesId = new List<CompatibleVolumesId>();
                foreach (IGrouping<VolumeInfo, VolumeInfo> volumeIds in volumesGroup)
                {
                    // A group is kept only when it reaches every node. Example: for nodes A and B,
                    // where A's v1 and v2 and B's v3 all match, the result is A:[v1,v2] and
                    // B:[v3]; if only A had matching volumes, the group is dropped.
                    if (volumeIds.Select(g => g.NodeId).Distinct().Count() == _nodeVolumes.Keys.Count)
                    {
                        volumesId.AddRange(volumeIds.Select(x => new CompatibleVolumesId { NodeId = x.NodeId, VolumeId = x.Id }).ToList());
                    }
                }

                foreach (IGrouping<string, CompatibleVolumesId> nodeIds in volumesId.GroupBy(x => x.NodeId))
                {
                    result.Add(new DtoCompatibleVolumes
                    {
                        NodeId = nodeIds.Key,
                        VolumesId = nodeIds.Select(g => g.VolumeId).ToList()
                    });
                }
            }
            catch (Exception ex)
            {
                // A missing pool or disk in CreateVolumeInfo throws before the last loop fills the
                // result, so the caller then gets an empty list.
                _logger.Error($"GetCompatibletVolumes failed: [Error: {ex.Message}]");
                _logger.Debug($"GetCompatibletVolumes failed: [Trace: {ex.StackTrace}]");
            }

            return result;
        }

        private void AddVolumes(string nodeId, string volumeId, long requiredSizeBytes, List<StorageVolume> volumes, DtoHaValidateProtocol protocol)
        {
            if (!_nodeVolumes.ContainsKey(nodeId))
            {
                _nodeVolumes.Add(nodeId, new List<StorageVolume>());
            }

            foreach (StorageVolume volume in volumes)
            {
                // The protocol selects the one volume type that is accepted. iSCSI disks are image
                // files on standard volumes; any other protocol (NVMe-oF) takes raw volumes.
                var type = protocol == DtoHaValidateProtocol.ISCSI ? VolumeType.Standard : VolumeType.Raw;
                // Since && binds tighter than ||, a volume is rejected for the wrong type, for
                // being claimed, or by the remaining clauses. With a volumeId given, any other Id
                // is rejected and size is not checked. With no volumeId, free space below a
                // positive requiredSizeBytes is rejected, as is free space from 0 up to just under
                // 1 GiB. Example: with requiredSizeBytes 0, 500 MiB is rejected while -1 passes;
                // with 10 GiB required, -1 is rejected.
                if (volume.Type != type ||
                    volume.State == VolumeState.Claimed ||
                    (!string.IsNullOrEmpty(volumeId) && volume.Id != volumeId ||
                     string.IsNullOrEmpty(volumeId) && (requiredSizeBytes > 0 && volume.FreeSpaceBytes < requiredSizeBytes ||
                                                       volume.FreeSpaceBytes > -1 && volume.FreeSpaceBytes < 1024 * 1024 * 1024)))
                {
                    _logger.Info($"Incompatible volume [{volume.Id}, {volume.VolumeName}, {volume.Type}, {volume.FreeSpaceBytes}]");
                    continue;
                }

                _logger.Info($"Compatible volume [{volume.Id}, {volume.VolumeName}, {volume.Type}, {volume.FreeSpaceBytes}]");
                _nodeVolumes[nodeId].Add(volume);
            }
        }

        private VolumeInfo CreateVolumeInfo(string nodeId, StorageVolume volume)
        {
            // The pool is matched by name. Its first disk stands in for all of its disks in the
            // size, media and bus checks, and First throws if the pool lists no disks.
            ApplianceStoragePool pool = _nodePools[nodeId].FirstOrDefault(p => p.Name == volume.Pool);
            if (pool == null)
            {
                throw new InvalidOperationException($"Pool not found for volume. [Volume: {volume.VolumeName}, Pool: {volume.Pool}]");
            }
            StoragePhysicalDisk disk = _nodeDisks[nodeId].FirstOrDefault(d => d.Name == pool.Disks.First().Name);
            if (disk == null)
            {
                throw new InvalidOperationException($"Disk not found for volume. [Volume: {volume.VolumeName}]");
            }

            // A null BusProtocol becomes empty, so it compares equal to an empty one.
            return new VolumeInfo
            {
                Id = volume.Id,
                Name = volume.VolumeName,
                NodeId = nodeId,
                PoolType = pool.PoolType,
                PoolSize = pool.RawCapacity,
                PoolDisksCount = pool.Disks.Count,
                PoolGroupCount = pool.NumberOfGroups,
                PoolChunkSize = pool.ChunkSize,
                DiskSize = disk.SizeBytes,
                DiskMediaType = disk.MediaType,
                BusProtocol = disk.BusProtocol ?? string.Empty,
                FreeSpaceBytes = volume.FreeSpaceBytes
            };
        }

        /// <summary>
        /// Flattened values that VolumeInfoComparer compares, plus Id, Name and NodeId for building
        /// the result.
        /// </summary>
        internal class VolumeInfo
        {
            public string Id { get; set; } = string.Empty;
            public string Name { get; set; } = string.Empty;
            public string NodeId { get; set; } = string.Empty;
            public PoolType PoolType { get; set; }
            public long PoolSize { get; set; }
            public int PoolDisksCount { get; set; }
            public int PoolGroupCount { get; set; }
            public long PoolChunkSize { get; set; }
            public long DiskSize { get; set; }
            public long FreeSpaceBytes { get; set; }
            public MediaType DiskMediaType { get; set; }
            public string BusProtocol { get; set; } = string.Empty;
        }

        public class VolumeInfoComparer : IEqualityComparer<VolumeInfo>
        {
            /// <summary>
            /// SizeEqualByAccurancy divides by the square of this value, 1.002001, which allows
            /// roughly 0.2% difference.
            /// </summary>
            private double SizeAccuracy = 1.001;
            private ILogger _logger;

            public VolumeInfoComparer(ILogger logger)
            {
                _logger = logger;
            }

            public int GetHashCode(VolumeInfo volumeInfo)
            {
                return "the_same".GetHashCode();
            }

            public bool Equals(VolumeInfo? v1, VolumeInfo? v2)
            {
                // Null never matches, not even another null.
                if (v1 == null || v2 == null)
                {
                    return false;
                }

                bool equal = v1.PoolType == v2.PoolType &&
                             SizeEqualByAccurancy(v1.PoolSize, v2.PoolSize) &&
                             v1.PoolDisksCount == v2.PoolDisksCount &&
                             v1.PoolGroupCount == v2.PoolGroupCount &&
                             v1.PoolChunkSize == v2.PoolChunkSize &&
                             SizeEqualByAccurancy(v1.DiskSize, v2.DiskSize) &&
                             v1.DiskMediaType == v2.DiskMediaType &&
                             v1.BusProtocol == v2.BusProtocol;

                _logger.Debug($"Compare volumes: [Name: {v1.Name}, Node: {v1.NodeId}, PoolSize:{v1.PoolSize}, PoolChunkSize:{v1.PoolChunkSize}, DiskSize:{v1.DiskSize}] vs [Name:{v2.Name}, Node:{v2.NodeId}, PoolSize:{v2.PoolSize}, PoolChunkSize:{v2.PoolChunkSize}, DiskSize:{v2.DiskSize}] is {equal}");
                return equal;
            }

            private bool SizeEqualByAccurancy(long size1, long size2)
            {
                long min_value = Math.Min(size1, size2);
                // Sizes match when the larger divided by 1.002001 is not above the smaller.
                // Example: 1,002,001 vs 1,000,000 gives 1,000,000, so they are equal; 1,003,000 vs
                // 1,000,000 gives about 1,000,997, so they are not equal.
                if (Math.Max(size1, size2) / (SizeAccuracy * SizeAccuracy) > min_value)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Pairs a node with one volume from a group that spans all nodes, before the volumes are
        /// regrouped by node.
        /// </summary>
        private class CompatibleVolumesId
        {
            public string VolumeId { get; set; } = string.Empty;
            public string NodeId { get; set; } = string.Empty;
        }
    }
}
