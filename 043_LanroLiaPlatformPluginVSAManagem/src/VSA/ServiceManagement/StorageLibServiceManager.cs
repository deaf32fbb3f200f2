/*
 * Adapts IServiceManager to IStorageServiceManager. ChangeServiceStateAsync runs the state change
 * synchronously and wraps its result in an already completed task. GetSystemServicesById passes
 * the adapter's result through ComponentsModelMapper into the DtoSystemService type returned here.
 */
#region Imports

using System.Threading.Tasks;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.ServiceManager;

#endregion

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.ServiceManagement;

public class StorageLibServiceManager : IStorageServiceManager
{
    private readonly IServiceManager _serviceManagerAdapter;
    private readonly ComponentsModelMapper _mapper;

    public StorageLibServiceManager(IServiceManager vsaServiceManager, ComponentsModelMapper mapper)
    {
        _serviceManagerAdapter = vsaServiceManager;
        _mapper = mapper;
    }

    public Task<DtoOperationResult> ChangeServiceStateAsync(string idService, string command)
    {
        // ChangeServiceState finishes before the task is created, so awaiting this call overlaps
        // no work.
        return Task.FromResult(_serviceManagerAdapter.ChangeServiceState(idService, command));
    }

    public DtoSystemService GetSystemServicesById(string serviceId)
    {
        // A null from the adapter, meaning an unknown service, is handed to the mapper unchanged.
        return _mapper.Map<DtoSystemService>(_serviceManagerAdapter.GetSystemServicesById(serviceId));
    }
}
