/*
 * Lists physical disks on storage appliance nodes and runs rescan, wipe and delete operations on
 * them. A listing either queries one node by id or, when no id is given, collects every
 * appliance's disks through a partner-node data mixer that uses the same per-node path. For the
 * local appliance, the listing also refreshes the persisted disk records and appends remembered
 * disks that are no longer reported, marked Offline and matched to persisted pools. Operations are
 * sent node by node through the base class ExecuteCommandAsync and stop at the first unsuccessful
 * result.
 */
using NLog;
using PluginPersist.Entities;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DataProviders;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using LanroLia.Storage.Management.DataProviders.PoolProvider;
using LanroLia.Common.Storage;

namespace LanroLia.Storage.Management.Storage.Services.Disks
{
    public class DiskManagmentService : BaseManagmentService, IDiskManagmentService
    {
        private NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        private IPoolPersistProvider _poolPersistProvider;

        private IDiskPersistProvider _physicalDiskPersist;

        /// <summary>
        /// Both persistence providers are built over the same persistStorage instance, so disk and
        /// pool records come from one store.
        /// </summary>
        public DiskManagmentService(IApplianceProvider applianceProvider, IPersistStorage persistStorage) : base(applianceProvider)
        {
            _poolPersistProvider = new PoolPersistProvider(persistStorage);
            _physicalDiskPersist = new DiskPersistProvider(persistStorage);
        }

        public async Task<List<StoragePhysicalDisk>> GetPhysicalDisksAsync(string nodeId, ICommandContext context)
        {
            IEnumerable<StoragePhysicalDisk> disks;

            // A null or empty node id selects all appliances instead of a single node.
            if (String.IsNullOrEmpty(nodeId))
            {
                disks = await GetPhysicalDisksFromAllNodesAsync(context);
            }
            else
            {
                disks = await GetPhysicalDisksByNodeAsync(nodeId, context);
            }

            return disks.ToList();
        }

        public async Task<DtoOperationResult> RescanPhysicalDisksAsync(IEnumerable<string> nodesIds, ICommandContext context)
        {
            // This failure result is returned only when nodesIds is empty. Otherwise the last
            // attempted node's result replaces it: for nodes A, B, C where B fails, B's result is
            // returned and C is never attempted.
            DtoOperationResult result = new DtoOperationResult(false, "Init to rescan physical disks failed", true, true);

            foreach (string nodeId in nodesIds)
            {
                result = await RescanPhysicalDisksOnNodeAsync(nodeId, context);
                if (result.Successfully == false)
                {
                    break;
                }
            }

            return result;

        }

        public async Task<DtoOperationResult> WipeDisksAsync(DtoWipeDisksParams wipeDisksParams, ICommandContext cmdContext)
        {
            // Grouping gives each node one call carrying only its own disks, in order of first
            // appearance. For disks on n1, n2, n1, n1 gets one call with two disks and then n2
            // gets one call with one disk.
            IEnumerable<IGrouping<string, DtoDiskIdentity>> disksGroupedByNodeId = wipeDisksParams.Disks.GroupBy(p => p.NodeId);
            // An empty Disks list skips the loop and returns this failure result; a failed node
            // stops the remaining groups.
            DtoOperationResult result = new DtoOperationResult(false, "Init to check disk state failed", true, true);

            foreach (IGrouping<string, DtoDiskIdentity> group in disksGroupedByNodeId)
            {
                var @params = new DtoWipeDisksParams()
                {
                    Disks = group
                };

                result = await WipeDisksOnNodeAsync(group.Key, @params, cmdContext);

                if (result.Successfully == false)
                {
                    break;
                }
            }

            return result;
        }

        public async Task<DtoOperationResult> DeleteDisksAsync(DtoDeleteDisksParams deleteDisksParams, ICommandContext cmdContext)
        {
            // Uses the same per-node grouping, early stop and empty-input result as the wipe path.
            IEnumerable<IGrouping<string, DtoDiskIdentity>> disksGroupedByNodeId = deleteDisksParams.Disks.GroupBy(p => p.NodeId);
            DtoOperationResult result = new DtoOperationResult(false, "Init to check disk state failed", true, true);

            foreach (IGrouping<string, DtoDiskIdentity> group in disksGroupedByNodeId)
            {
                var @params = new DtoDeleteDisksParams()
                {
                    Disks = group
                };

                result = await DeleteDisksOnNodeAsync(group.Key, @params, cmdContext);

                if (result.Successfully == false)
                {
                    break;
                }
            }

            return result;
        }

        private async Task<IEnumerable<StoragePhysicalDisk>> GetPhysicalDisksByNodeAsync(string nodeId, ICommandContext context)
        {
            IStorageAppliance node = GetApplianceById(nodeId);
            // An unknown node id throws rather than returning an empty list.
            if (node == null)
            {
                throw new ArgumentException(String.Format(Error.ERR_MSG_NODE_NOT_FOUND, nodeId));
            }

            var disks = await node.GetPhysicalDiskAsync(nodeId, context);

            // Only the local appliance's list is reconciled with persisted disks; other nodes'
            // lists are returned as reported.
            if (LocalAppliance.Id == nodeId)
            {
                // The persisted records are updated from the reported disks before they are read
                // back. Disks are then compared by Serial to find those that are no longer
                // reported.
                _physicalDiskPersist.UpdateDisks(disks);

                var diskEntities = _physicalDiskPersist.GetDisks().ToList();

                var poolEnttities = await _poolPersistProvider.GetPoolsAsync();
                // A persisted disk counts as missing when no reported disk has its Serial.
                var missingDisks = diskEntities.Where(d => !disks.Any(y => y.Serial == d.Serial))
                    .Select(missingDisk =>
                    {
                        // The pool is the first persisted pool whose AllDiskWithInfo contains the
                        // disk's Id. Pools with a null AllDiskWithInfo are skipped, and if no pool
                        // matches, PoolName and PartitionUuid stay null.
                        var pool = poolEnttities.Where(x => x.AllDiskWithInfo != null).FirstOrDefault(x => x.AllDiskWithInfo.Any(y => y.Id == missingDisk.Id));
                        var disk = pool?.AllDiskWithInfo?.FirstOrDefault(y => y.Id == missingDisk.Id);

                        // The rebuilt entry keeps the persisted identity and hot-spare flag but is
                        // always reported as Offline on the requested node.
                        return new StoragePhysicalDisk
                        {
                            Name = missingDisk.Name,
                            Id = missingDisk.Name,
                            Serial = missingDisk.Serial,
                            SizeBytes = missingDisk.SizeBytes,
                            SlotNumber = missingDisk.SlotNumber,
                            BusProtocol = missingDisk.BusProtocol,
                            MediaType = missingDisk.MediaType,
                            PartitionUuid = disk?.PartitionUuid,
                            PoolName = pool?.Name,
                            State = PhysicalDiskState.Offline,
                            NodeId = nodeId,
                            NodeName = node?.HostName ?? string.Empty, 
                            HotSpare = missingDisk.IsHotSpare
                        };
                    })
                    .ToList();

                // Missing disks are appended after the disks reported by the node.
                disks.AddRange(missingDisks);
            }

            // System disks are filtered after the merge, so the filter applies to both reported
            // and rebuilt entries.
            return disks.Where(x => !x.IsSystem).ToList();
        }

        private async ValueTask<List<StoragePhysicalDisk>> GetPhysicalDisksFromAllNodesAsync(ICommandContext context)
        {
            // Each appliance is fetched through GetPhysicalDisksByNodeAsync, so the local node's
            // result also includes its offline, persisted-only disks.
            var mixer = new PartnerNodeStorageDataMixerAsync<StoragePhysicalDisk>(
                node => GetPhysicalDisksByNodeAsync(node.Id, context)
            );

            var res = await mixer.MixDataAsync(Appliances);

            return res.ToList();
        }

        private Task<DtoOperationResult> RescanPhysicalDisksOnNodeAsync(string nodeId, ICommandContext context)
        {
            // The appliance is looked up inside the delegate, so the lookup happens only when
            // ExecuteCommandAsync invokes it for this node id and context.
            return this.ExecuteCommandAsync(nodeId, async () =>
            {
                return await GetApplianceById(nodeId).RescanPhysicalDisksAsync(nodeId, context);
            },
            context);
        }

        private Task<DtoOperationResult> WipeDisksOnNodeAsync(string nodeId, DtoWipeDisksParams wipeDisksParams, ICommandContext cmdContext)
        {
            return this.ExecuteCommandAsync(nodeId, async () =>
            {
                // Receives only this node's disk group, built in WipeDisksAsync.
                return await GetApplianceById(nodeId).WipeDisksAsync(wipeDisksParams, cmdContext);
            },
            cmdContext);
        }

        private Task<DtoOperationResult> DeleteDisksOnNodeAsync(string nodeId, DtoDeleteDisksParams deleteDisksParams, ICommandContext cmdContext)
        {
            return this.ExecuteCommandAsync(nodeId, async () =>
            {
                // Receives only this node's disk group, built in DeleteDisksAsync.
                return await GetApplianceById(nodeId).DeleteDisksAsync(deleteDisksParams, cmdContext);
            },
            cmdContext);
        }
    }
}
