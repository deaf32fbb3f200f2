/*
 * Sends pool requests to the storage appliance named by a node id, using the base lookup, where an
 * empty id means the local appliance. Listing pools throws on an unknown node. Creation, editing,
 * rebuilding and deletion return a failed result for an unknown node instead. Creation is lazy:
 * each pool is created only when the caller enumerates to it. Available layouts come from the
 * injected configurator, not from an appliance.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Storage.Services.Interfaces;

namespace LanroLia.Storage.Management.Storage.Services.Pools
{
    /// <summary>
    /// Pool requests, each run on the appliance its node id names (the local one when empty).
    /// </summary>
    public class PoolManagementService : BaseManagmentService, IPoolManagementService
    {
        /// <summary>
        /// Supplies the pool layouts that GetPoolsAvailableConfigurations returns.
        /// </summary>
        private readonly IStoragePoolsAvailableConfigurator _poolsAvailableConfigurator;

        internal PoolManagementService(IApplianceProvider applianceProvider, IStoragePoolsAvailableConfigurator poolsAvailableConfigurator) : base(applianceProvider)
        {
            _poolsAvailableConfigurator = poolsAvailableConfigurator;
        }

        public Task<List<ApplianceStoragePool>> GetStoragePools(string nodeId, ICommandContext context)
        {
            // Appliance throws ArgumentException for an unknown node rather than returning a
            // failed result.
            return Appliance(nodeId).GetStoragePoolsAsync(context);
        }

        /// <summary>
        /// This is an iterator, so nothing runs until the caller enumerates. Each pool blocks on
        /// its appliance call, so pools are created one at a time in request order. An unknown node
        /// yields a failed INTERNAL result and the loop goes on to the next pool. There is no
        /// try/catch here, so an exception from CreatePoolAsync reaches the enumerating caller.
        /// </summary>
        public IEnumerable<OperationResult<PoolIdentity, OperationStatusCode>> CreatePools(CreationPoolsParams creationPoolsParams, ICommandContext cmdContext)
        {
            foreach (CreationPoolParams pool in creationPoolsParams.Pools)
            {
                IStorageAppliance appliance = GetApplianceById(pool.NodeId);
                yield return appliance == null
                    ? new OperationResult<PoolIdentity, OperationStatusCode>(false, null, OperationStatusCode.INTERNAL, Error.ERR_MSG_NODE_NOT_FOUND)
                    : appliance.CreatePoolAsync(pool, cmdContext).GetAwaiter().GetResult();
            }
        }

        public Task<DtoOperationResult> EditPoolAsync(string nodeId, EditingPoolParams editingPoolParams, ICommandContext cmdContext)
        {
            // The base checks the node before running the lambda. Any exception from the appliance
            // becomes a failed result carrying the exception message.
            return ExecuteCommandAsync(nodeId, () => GetApplianceById(nodeId).EditPoolAsync(editingPoolParams, cmdContext), cmdContext);
        }

        public Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams, ICommandContext context)
        {
            return ExecuteCommandAsync(rebuildPoolParams.NodeId, () => GetApplianceById(rebuildPoolParams.NodeId).RebuildPoolAsync(rebuildPoolParams, context), context);
        }

        public Task<OperationResult<PoolIdentity, OperationStatusCode>> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext)
        {
            IStorageAppliance appliance = GetApplianceById(deletePoolParams.NodeId);
            // Only the unknown-node case is turned into a result here; exceptions from
            // DeletePoolAsync reach the caller.
            return appliance == null
                ? Task.FromResult(new OperationResult<PoolIdentity, OperationStatusCode>(false, null, OperationStatusCode.INTERNAL, Error.ERR_MSG_NODE_NOT_FOUND))
                : appliance.DeletePoolAsync(deletePoolParams, cmdContext);
        }

        /// <summary>
        /// The layouts are those of the local node's free disks.
        /// </summary>
        public StoragePoolsAvailableConfigurations GetPoolsAvailableConfigurations(string nodeId)
        {
            return _poolsAvailableConfigurator.GetPoolsAvailableConfigurations();
        }
    }
}
