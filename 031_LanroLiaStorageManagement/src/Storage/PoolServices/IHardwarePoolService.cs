/*
 * Declares asynchronous creation, editing and deletion of hardware-backed storage pools, each
 * taking a command context. Creation returns an OperationResult carrying a PoolSummary and an
 * OperationStatusCode, editing returns a DtoOperationResult, and deletion returns only a Task.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.Storage.Models;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.PoolServices
{
    internal interface IHardwarePoolService
    {
        Task<OperationResult<PoolSummary, OperationStatusCode>> CreateHardwarePoolAsync(ExtendedCreationPoolParams creationPool, ICommandContext cmdContext);
        Task<DtoOperationResult> EditHardwarePoolAsync(ExtendedEditingPoolParams editingPoolParams, ICommandContext cmdContext);
        Task DeleteHardwarePoolAsync(HostStoragePool pool, ICommandContext cmdContext);
    }
}
