using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;
using RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace RemoteNodeClient
{
    /// <summary>
    /// The REST service of a partner node. Calls that start a task there wait for it to finish and
    /// return it; a faulted task throws FailedPartnerTaskException, an error status ClientResponseException.
    /// </summary>
    public interface IPartnerNodeClient
    {
        string Ip { get; }

        IPartnerNodeFileSharesClient FileSharesClient { get; }

        Task<T> ExecuteWithErrorHandlingAsync<T>(Func<IPartnerNodeClient, Task<T>> action, string errorMessage);

        /// <summary>
        /// Any route of the node (relative to api/v1/): its answer read as T.
        /// </summary>
        Task<T> SendAsync<T>(HttpMethod method, string route, object body = null);

        /// <summary>
        /// The rows of a list route.
        /// </summary>
        Task<IEnumerable<T>> GetRowsAsync<T>(string route);

        /// <summary>
        /// A route that starts a task (answered 201 with it): the task once it has finished.
        /// </summary>
        Task<PartnerTask> RunTaskAsync(HttpMethod method, string route, object body);

        Task<CollectionPageContainer<EventModel>> GetEventsAsync(PaginationParams pagination, string nodeId);

        Task<PartnerTask> CreateUserAsync(UserCreationContext creationContext);
        Task<PartnerTask> CreatePrivilegedUserAsync(PrivilegedUserCreationContext creationContext);
        Task<PartnerTask> EditUserAsync(UserEditContext editContext);
        Task<PartnerTask> EditPrivilegedUserAsync(PrivilegedUserEditContext editContext);
        Task<PartnerTask> RemoveUsersAsync(IEnumerable<UserNodeIdentity> users);
        Task<PartnerTask> AssignUserToVolumeAsync(AssignUserToVolumeParams assignParams);
        Task<PartnerTask> ChangeUserSshConfigAsync(SetUserSshParams userSshParams);
        Task<IEnumerable<UserAccessData>> GetUsersAsync(string nodeId);
        Task<IEnumerable<AccessRole>> GetRolesAsync(string nodeId);

        NetworkValidationPreparingResult PrepareLocalNetwork(string nodeId, HaNetworksConfig networksConfig, TimeSpan timeout);
        IEnumerable<NetworkValidationResult> ValidateLocalNetwork(string nodeId, HaNetworksConfig networksConfig);
        void RollbackLocalNetwork(string nodeId, IEnumerable<Transaction> transactions, TimeSpan timeout);

        Task<ValidateNodesResult> ValidateNodesAsync(HaValidateConfigParams validateConfigParams);

        Task<AvailabilityProfilesInfo> GetPoolsProfilesAsync(PhysicalDiskIdentity[] disks);

        Task<IEnumerable<StorageNode>> GetStorageNodesAsync(string nodeId);
        Task<RENVITEC.InterfaceProvider.Rest.Api.Models.Environment.EnvironmentInfo> GetEnvironmentInfoAsync();
        Task<AddAppliance> JoinAsync(string nodeId, AddAppliance appliance);
        Task RemoveNodeAsync(DeleteAppliance deleteAppliance);
        Task<IEnumerable<AlertModel>> GetAlertsAsync(string nodeId);
        Task<IEnumerable<PhysicalDisk>> GetDisksAsync(string nodeId);
        Task<IEnumerable<StoragePool>> GetPoolsAsync(string nodeId);
        Task<IEnumerable<StorageVolume>> GetVolumesAsync(string nodeId);
        Task<LockIdentity> AcquireLockAsync(LockDescriptor lockDescriptor);
        Task ReleaseLockAsync(string lockUid);
        Task<PoolAvailableConfiguration> GetPoolProfileBasedAvailableConfigurationsAsync(PoolIdentity poolIdentity);
    }

    /// <summary>
    /// The file services of a partner node.
    /// </summary>
    public interface IPartnerNodeFileSharesClient
    {
        IEnumerable<UserInfoSMB> GetAvailableUsersSMB(string nodeId);
        FileShareDefaults GetFileSharesDefaults(string nodeId);
        IEnumerable<FileShareInfo> GetFileShares(string nodeId);
        FileShareInfoSMB GetFileShareSMB(string nodeId, string shareId);
        FileShareInfoNFS GetFileShareNFS(string nodeId, string shareId);
        FileShareInfoSMB CreateFileShareSMB(FileShareCreateParamsSMB pars);
        FileShareInfoNFS CreateFileShareNFS(FileShareCreateParamsNFS pars);
        FileShareInfoSMB UpdateFileShareSMB(FileShareUpdateParamsSMB pars);
        FileShareInfoNFS UpdateFileShareNFS(FileShareUpdateParamsNFS pars);

        /// <summary>
        /// 204 when the share is removed, 202 while its removal still runs.
        /// </summary>
        ClientResponse RemoveFileShare(FileShareDeleteParams pars);
        FileShareReservationInfo ReservateFileShare(FileShareReservationParams pars);

        /// <summary>
        /// 200 when the node holds reservations, 204 when it holds none.
        /// </summary>
        HttpStatusCode HasFileShareReservationsSMB(string nodeId);
        HttpStatusCode HasFileShareReservationsNFS(string nodeId);
        ClientResponse RemoveFileShareReservation(FileShareReservationDeleteParams pars);
    }
}
