/*
 * Declares mdadm pool operations: creation, editing, rebuild and deletion, with separate RAID0
 * create, edit and rebuild methods and a RAID50 edit path. Creation returns an OperationResult
 * carrying a PoolSummary and an OperationStatusCode, while editing and rebuild return a
 * DtoOperationResult.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.Storage.Models;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.PoolServices
{
    internal interface IMdadmPoolService
    {

        Task<OperationResult<PoolSummary, OperationStatusCode>> CreateMDPoolAsync(ExtendedCreationPoolParams creationPool, ICommandContext cmdContext);
        Task<OperationResult<PoolSummary, OperationStatusCode>> CreateMD0PoolAsync(ExtendedCreationPoolParams creationPool, ICommandContext cmdContext);
        Task<DtoOperationResult> EditMDRaid0PoolAsync(ExtendedEditingPoolParams editingPoolParams, ICommandContext cmdContext);
        Task<DtoOperationResult> EditMD50PoolAsync(ExtendedEditingPoolParams editingPoolParams, ICommandContext cmdContext);
        Task<DtoOperationResult> EditMDPoolAsync(ExtendedEditingPoolParams editingPoolParams, ICommandContext cmdContext);
        /// <summary>
        /// Both rebuild methods take the existing HostStoragePool plus rebuild parameters and,
        /// unlike the other methods, no command context.
        /// </summary>
        Task<DtoOperationResult> RebuildMDPoolAsync(HostStoragePool pool, RebuildPoolParams rebuildPoolParams);
        Task<DtoOperationResult> RebuildMD0PoolAsync(HostStoragePool pool, RebuildPoolParams rebuildPoolParams);
        /// <summary>
        /// Deletion returns a bare Task with no result object.
        /// </summary>
        Task DeleteMDPoolAsync(HostStoragePool pool, ICommandContext cmdContext);
    }
}
