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

        /// <summary>
        /// Joins a partner node with the credentials of one of its users; the addresses of the nodes joined.
        /// </summary>
        Task<List<string>> AddStorageApplianceAsync(DtoApplianceCredentials credentials, ICommandContext context);

        /// <summary>
        /// A node joins this one (its id, address and certificate); this node's answer to it.
        /// </summary>
        Task<DtoAddAppliance> AcceptStorageApplianceAsync(string nodeId, DtoAddAppliance appliance, ICommandContext context);
    }
}
