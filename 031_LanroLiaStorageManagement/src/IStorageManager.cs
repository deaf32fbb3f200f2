using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Storage.Management.Storage.Services.Disks;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using LanroLia.Storage.Management.Storage.Services.Pools;
using LanroLia.Storage.Management.Storage.Services.VirtualVolumes;

namespace LanroLia.Storage.Management
{
    /// <summary>
    /// The storage appliances of the cluster (the local one and its partners) and the services
    /// that work on them.
    /// </summary>
    public interface IStorageManager : IApplianceProvider
    {
        IPoolManagementService PoolManagementService { get; }

        IVirtualVolumeManagementService VirtualVolumeManagementService { get; }

        INetworkManagementService NetworkManagementService { get; }

        IDiskManagmentService DiskManagmentService { get; }

        Task AddStorageApplianceAsync(DtoApplianceCredentials credentials, ICommandContext context);
    }
}
