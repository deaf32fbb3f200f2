/*
 * Declares ZFS pool operations: creating and editing regular and striped pools, rebuilding,
 * deleting and detaching degraded disks.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.Storage.Models;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.PoolServices
{
    internal interface IZfsPoolService
    {
        Task<OperationResult<PoolSummary, OperationStatusCode>> CreateZFSPoolAsync(ExtendedCreationPoolParams creationPool, ICommandContext cmdContext);
        Task<OperationResult<PoolSummary, OperationStatusCode>> CreateZFSStrippedPoolAsync(ExtendedCreationPoolParams creationPool, ICommandContext cmdContext);
        /// <summary>
        /// Only this edit takes a resizePool flag; the striped edit has none.
        /// </summary>
        Task<DtoOperationResult> EditZFSPoolAsync(ExtendedEditingPoolParams editingPoolParams, bool resizePool, ICommandContext cmdContext);
        Task<DtoOperationResult> EditZFSStrippedPoolAsync(ExtendedEditingPoolParams editingPoolParams, ICommandContext cmdContext);
        /// <summary>
        /// Takes no command context, like the mdadm rebuild methods.
        /// </summary>
        Task<DtoOperationResult> RebuildZfsPoolAsync(HostStoragePool pool, RebuildPoolParams rebuildPoolParams);
        /// <summary>
        /// Takes no pool argument, unlike the other methods, and reports its outcome as a bool.
        /// </summary>
        Task<bool> DetachDegratedDiskInZfsPoolsAsync();
        Task DeleteZFSPoolAsync(HostStoragePool pool, ICommandContext cmdContext);
    }
}
