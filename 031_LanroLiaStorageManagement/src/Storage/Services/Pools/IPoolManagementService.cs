/*
 * Contract for storage pool operations on a node: listing, batch creation, editing, rebuilding,
 * deletion and querying which configurations are available. Most calls are asynchronous and take a
 * command context, while creation and the configuration query are synchronous.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.Services.Pools
{
    /// <summary>
    /// Provides an options to manipulate storage pools.
    /// </summary>
    public interface IPoolManagementService
    {
        System.Threading.Tasks.Task<System.Collections.Generic.List<LanroLia.Storage.Management.DTO.ApplianceStoragePool>> GetStoragePools(string nodeId, ICommandContext context);

        /// <summary>
        /// Yields a sequence of results, each pairing a pool identity with a status code, rather
        /// than one overall result.
        /// </summary>
        System.Collections.Generic.IEnumerable<LanroLia.Storage.Management.DTO.OperationResult<LanroLia.Storage.Management.DTO.PoolIdentity, LanroLia.Common.DTO.OperationStatusCode>> CreatePools(LanroLia.Storage.Management.DTO.CreationPoolsParams creationPoolsParams, ICommandContext cmdContext);

        System.Threading.Tasks.Task<DtoOperationResult> EditPoolAsync(string nodeId, LanroLia.Storage.Management.DTO.EditingPoolParams editingPoolParams, ICommandContext cmdContext);

        System.Threading.Tasks.Task<DtoOperationResult> RebuildPoolAsync(LanroLia.Storage.Management.DTO.RebuildPoolParams rebuildPoolParams, ICommandContext context);

        /// <summary>
        /// Unlike edit and rebuild, deletion reports the pool identity alongside its status code
        /// instead of a plain operation result.
        /// </summary>
        System.Threading.Tasks.Task<LanroLia.Storage.Management.DTO.OperationResult<LanroLia.Storage.Management.DTO.PoolIdentity, LanroLia.Common.DTO.OperationStatusCode>> DeletePoolAsync(LanroLia.Storage.Management.DTO.DeletePoolParams deletePoolParams, ICommandContext cmdContext);

        /// <summary>
        /// Takes no command context, unlike the other members.
        /// </summary>
        LanroLia.Storage.Management.DTO.StoragePoolsAvailableConfigurations GetPoolsAvailableConfigurations(string nodeId);
    }
}
