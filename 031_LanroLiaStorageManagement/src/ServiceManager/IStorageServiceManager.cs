/*
 * Declares lookup of a system service by id and an asynchronous state change driven by a command
 * string that returns a DtoOperationResult.
 */
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.ServiceManager
{
    public interface IStorageServiceManager
    {
        DtoSystemService GetSystemServicesById(string serviceId);
        Task<DtoOperationResult> ChangeServiceStateAsync(string idService, string command);
    }
}
