/*
 * Every request goes through one private send that adds a bearer token fetched anew from the token
 * provider, writes the body as JSON and turns each non-success answer into an exception, so only
 * 2xx responses reach the typed readers. Reads deserialize the body, and list routes are unwrapped
 * from a "rows" envelope. Changes that the node runs as background tasks answer with a task id,
 * which is polled once a second until the task ends or the configured time runs out. The file
 * share and network methods are blocking wrappers over the same async path. The static login
 * builds a client whose token is filled in only after the login answer arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Login;
using RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;
using RemoteNodeClient.Exceptions;
using Task = System.Threading.Tasks.Task;

namespace RemoteNodeClient
{
    /// <summary>
    /// JSON over HTTP to the REST routes of a partner node's VSA service, with a bearer token.
    /// </summary>
    public class PartnerNodeClient : IPartnerNodeClient, IPartnerNodeFileSharesClient
    {
        /// <summary>
        /// Pause between two reads of a task's state in WaitTaskAsync, so a long wait makes about
        /// one task request per second.
        /// </summary>
        private static readonly TimeSpan TaskPollInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// One HTTP client per partner object; its base address and per-request timeout are fixed
        /// at construction, and every route below is relative to that base address.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Called once for every request, not once per client, so a provider that issues
        /// short-lived tokens, or the login closure whose token changes after login, is read anew
        /// each time.
        /// </summary>
        private readonly Func<string> _tokenProvider;
        /// <summary>
        /// Supplies the base address, the per-request timeout and the task timeout.
        /// </summary>
        private readonly PartnerConnectionConfigProvider _config;

        public string Ip { get; }

        public IPartnerNodeFileSharesClient FileSharesClient => this;

        /// <summary>
        /// Only builds the HTTP client and makes no request, so an unreachable address shows up at
        /// the first call.
        /// </summary>
        public PartnerNodeClient(string ip, Func<string> tokenProvider, PartnerConnectionConfigProvider config)
        {
            Ip = ip;
            _tokenProvider = tokenProvider;
            _config = config;
            _httpClient = new HttpClient { BaseAddress = config.GetBaseAddress(ip), Timeout = config.RequestTimeout };
        }

        #region Transport

        /// <summary>
        /// Owns the request but hands a successful response to the caller, which must dispose it;
        /// the callers here do so with using or Dispose. A 401 becomes AuthenticationException and
        /// any other non-success status becomes ClientResponseException carrying the status and the
        /// response body. The token cancels only the send, not the later body reads.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string route, object body, CancellationToken token = default)
        {
            using var request = new HttpRequestMessage(method, route);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _tokenProvider());
            // A null body sends no content at all, as for GET requests and the lock release.
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await _httpClient.SendAsync(request, token);
            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new System.Security.Authentication.AuthenticationException($"The partner node '{Ip}' refused the credentials. {content}");
                throw new ClientResponseException(response.StatusCode,
                    $"The partner node '{Ip}' answered {(int)response.StatusCode} to {method} {route}.", content);
            }
            return response;
        }

        /// <summary>
        /// A success with an empty body, such as a 204, yields default(T), which is null for
        /// reference types; otherwise the body is deserialized with Json.NET defaults.
        /// </summary>
        public async Task<T> SendAsync<T>(HttpMethod method, string route, object body = null)
        {
            using var response = await SendAsync(method, route, body);
            var content = await response.Content.ReadAsStringAsync();
            return string.IsNullOrEmpty(content) ? default : JsonConvert.DeserializeObject<T>(content);
        }

        /// <summary>
        /// Blocks on the async call; GetResult rethrows the original exception, not an
        /// AggregateException, so callers see the same exception types as the async methods.
        /// </summary>
        private T Send<T>(HttpMethod method, string route, object body = null) => SendAsync<T>(method, route, body).GetAwaiter().GetResult();

        /// <summary>
        /// Starts the query string, so routes can append more parameters with '&amp;'. A null id
        /// gives '?nodeId=' and an id such as 'a b' gives '?nodeId=a%20b'.
        /// </summary>
        private static string Query(string nodeId) => "?nodeId=" + Uri.EscapeDataString(nodeId ?? string.Empty);

        private async Task<PartnerTask> GetTaskAsync(string taskId) => await SendAsync<PartnerTask>(HttpMethod.Get, $"tasks/{Uri.EscapeDataString(taskId)}");

        /// <summary>
        /// Waits until the task has finished or the time is over; the task as last seen.
        /// </summary>
        private async Task<PartnerTask> WaitTaskAsync(string taskId, TimeSpan timeout)
        {
            // The deadline is fixed before the first read, so time spent in the requests counts
            // against the timeout. The task is read at least once, even with a zero timeout, and
            // the returned task may still be unfinished; each caller decides what that means.
            var deadline = DateTime.UtcNow + timeout;
            var task = await GetTaskAsync(taskId);
            while (!task.IsFinished && DateTime.UtcNow < deadline)
            {
                await Task.Delay(TaskPollInterval);
                task = await GetTaskAsync(taskId);
            }
            return task;
        }

        /// <summary>
        /// Sends a request that starts a task on the node and waits for that task to end.
        /// </summary>
        public async Task<PartnerTask> RunTaskAsync(HttpMethod method, string route, object body)
        {
            var operation = await SendAsync<AsyncOperationResult>(method, route, body);
            // Uses the configured task timeout. When it runs out, nothing here cancels the task on
            // the node.
            var task = await WaitTaskAsync(operation.TaskId, _config.TaskTimeout);
            if (!task.IsFinished)
                throw new TimeoutException($"The partner task '{operation.TaskId}' did not finish in {_config.TaskTimeout}.");
            // IsFailed covers both Faulted and Canceled, so a canceled task also throws; a task
            // that passes both checks ended as RanToCompletion.
            if (task.IsFailed)
                throw new FailedPartnerTaskException(task);
            return task;
        }

        /// <summary>
        /// Blocks on RunTaskAsync and converts the task's result value to T; a result that holds no
        /// value yields default.
        /// </summary>
        private T RunTask<T>(HttpMethod method, string route, object body)
            => RunTaskAsync(method, route, body).GetAwaiter().GetResult().Value<T>();

        /// <summary>
        /// For a removal: 204 once its task is done, 202 while it still runs.
        /// </summary>
        private ClientResponse RunRemoval(string route, object body)
        {
            // Unlike RunTaskAsync, this waits only the request timeout and does not throw when the
            // wait runs out.
            var operation = Send<AsyncOperationResult>(HttpMethod.Delete, route, body);
            var task = WaitTaskAsync(operation.TaskId, _config.RequestTimeout).GetAwaiter().GetResult();
            // The failure check comes first because a failed task also counts as finished; in the
            // other order a faulted removal would be reported as 204. A failure is reported as
            // status 500 with the task's message.
            if (task.IsFailed)
                throw new ClientResponseException(HttpStatusCode.InternalServerError, task.Message, task.Message ?? string.Empty);
            return task.IsFinished
                ? new ClientResponse { StatusCode = (int)HttpStatusCode.NoContent, Message = task.Message }
                : new ClientResponse { StatusCode = (int)HttpStatusCode.Accepted, Message = task.Message };
        }

        /// <summary>
        /// The enum member's name in lower case forms the protocol segment of the route; for
        /// example, a member named SMB gives 'smb'.
        /// </summary>
        private static string Protocol(FileShareType type) => type.ToString().ToLowerInvariant();

        /// <summary>
        /// ClientResponseException and FailedPartnerTaskException pass through unchanged, so
        /// callers can still read the node's status or task. Everything else, including
        /// AuthenticationException and TimeoutException, is wrapped in InvalidOperationException
        /// whose message is errorMessage, a space and the inner message, with the original kept as
        /// the inner exception.
        /// </summary>
        public async Task<T> ExecuteWithErrorHandlingAsync<T>(Func<IPartnerNodeClient, Task<T>> action, string errorMessage)
        {
            try
            {
                return await action(this);
            }
            catch (Exception ex) when (ex is not ClientResponseException && ex is not FailedPartnerTaskException)
            {
                throw new InvalidOperationException($"{errorMessage} {ex.Message}", ex);
            }
        }

        #endregion

        #region Events, users, access

        /// <summary>
        /// The paging values are appended after the nodeId parameter unescaped, in their default
        /// string forms; for example, size 20 and page 1 give
        /// '&amp;PageSize=20&amp;PageNumber=1&amp;Order=' followed by the order's text.
        /// </summary>
        public Task<CollectionPageContainer<EventModel>> GetEventsAsync(PaginationParams pagination, string nodeId)
            => SendAsync<CollectionPageContainer<EventModel>>(HttpMethod.Get,
                $"events/pages{Query(nodeId)}&PageSize={pagination.PageSize}&PageNumber={pagination.PageNumber}&Order={pagination.Order}");

        /// <summary>
        /// Each user change below starts a task on the node and completes only once that task has
        /// finished, with RunTaskAsync's exceptions on timeout or failure.
        /// </summary>
        public Task<PartnerTask> CreateUserAsync(UserCreationContext creationContext)
            => RunTaskAsync(HttpMethod.Post, "users/createUser", creationContext);

        public Task<PartnerTask> CreatePrivilegedUserAsync(PrivilegedUserCreationContext creationContext)
            => RunTaskAsync(HttpMethod.Post, "users/createPrivilegedUser", creationContext);

        public Task<PartnerTask> EditUserAsync(UserEditContext editContext)
            => RunTaskAsync(HttpMethod.Post, "users/editUser", editContext);

        public Task<PartnerTask> EditPrivilegedUserAsync(PrivilegedUserEditContext editContext)
            => RunTaskAsync(HttpMethod.Post, "users/editPrivilegedUser", editContext);

        public Task<PartnerTask> RemoveUsersAsync(IEnumerable<UserNodeIdentity> users)
            => RunTaskAsync(HttpMethod.Post, "users/removeUsers", users);

        public Task<PartnerTask> AssignUserToVolumeAsync(AssignUserToVolumeParams assignParams)
            => RunTaskAsync(HttpMethod.Put, "volumes/assignUser", assignParams);

        public Task<PartnerTask> ChangeUserSshConfigAsync(SetUserSshParams userSshParams)
            => RunTaskAsync(HttpMethod.Post, "users/access/changeUserSshAccess", userSshParams);

        /// <summary>
        /// The user list comes wrapped in a rows envelope and goes through GetRowsAsync, while
        /// roles come back as a plain JSON array.
        /// </summary>
        public Task<IEnumerable<UserAccessData>> GetUsersAsync(string nodeId) => GetRowsAsync<UserAccessData>("users" + Query(nodeId));

        public Task<IEnumerable<AccessRole>> GetRolesAsync(string nodeId)
            => SendAsync<IEnumerable<AccessRole>>(HttpMethod.Get, "users/access/roles" + Query(nodeId));

        #endregion

        #region Network, nodes, pools

        /// <summary>
        /// The timeout cancels the send through its token, and the client's own request timeout
        /// still applies, so the shorter of the two wins.
        /// </summary>
        public NetworkValidationPreparingResult PrepareLocalNetwork(string nodeId, HaNetworksConfig networksConfig, TimeSpan timeout)
        {
            using var cts = new CancellationTokenSource(timeout);
            using var response = SendAsync(HttpMethod.Post, "network/ha/prepareLocalNetwork", networksConfig, cts.Token).GetAwaiter().GetResult();
            return JsonConvert.DeserializeObject<NetworkValidationPreparingResult>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        /// <summary>
        /// An empty answer gives an empty list instead of null.
        /// </summary>
        public IEnumerable<NetworkValidationResult> ValidateLocalNetwork(string nodeId, HaNetworksConfig networksConfig)
            => Send<List<NetworkValidationResult>>(HttpMethod.Post, "network/ha/validateLocalNetworkConfig", networksConfig)
               ?? new List<NetworkValidationResult>();

        public void RollbackLocalNetwork(string nodeId, IEnumerable<Transaction> transactions, TimeSpan timeout)
        {
            using var cts = new CancellationTokenSource(timeout);
            // The transactions are materialized before serializing. The response is disposed at
            // once because only its success matters.
            SendAsync(HttpMethod.Post, "network/ha/rollbackLocalNetwork", transactions.ToList(), cts.Token).GetAwaiter().GetResult().Dispose();
        }

        public Task<ValidateNodesResult> ValidateNodesAsync(HaValidateConfigParams validateConfigParams)
            => SendAsync<ValidateNodesResult>(HttpMethod.Post, "virtualdisks/ha/validateNodes", validateConfigParams);

        public Task<AvailabilityProfilesInfo> GetPoolsProfilesAsync(PhysicalDiskIdentity[] disks)
            => SendAsync<AvailabilityProfilesInfo>(HttpMethod.Post, "pools/profiles", disks);

        public Task<PoolAvailableConfiguration> GetPoolProfileBasedAvailableConfigurationsAsync(PoolIdentity poolIdentity)
            => SendAsync<PoolAvailableConfiguration>(HttpMethod.Post, "pools/availableConfigurations", poolIdentity);

        #endregion

        #region Cluster

        /// <summary>
        /// A client of the node that acts for one of the node's own users, logged in with the user's name and
        /// password (what a node is joined with).
        /// </summary>
        public static async Task<PartnerNodeClient> LoginAsync(string ip, string username, string password, PartnerConnectionConfigProvider config)
        {
            // The lambda captures the variable, not its value: the login request itself goes out
            // with an empty bearer token, and every later request reads the token assigned below.
            string token = string.Empty;
            var client = new PartnerNodeClient(ip, () => token, config);
            var tokens = await client.SendAsync<AuthTokensV1>(HttpMethod.Post, "account/login", new LoginParams { UserName = username, Password = password });
            // The access token may carry the 'Bearer ' prefix, which is stripped because SendAsync
            // adds the scheme itself. A missing answer or token leaves the token null, and the
            // client is returned anyway, so the failure shows only in later requests.
            token = tokens?.AccessToken?.Replace("Bearer ", string.Empty);
            return client;
        }

        /// <summary>
        /// This route filters by an 'id' parameter, not by the nodeId query used elsewhere, and
        /// also asks for hardware details.
        /// </summary>
        public Task<IEnumerable<StorageNode>> GetStorageNodesAsync(string nodeId)
            => GetRowsAsync<StorageNode>("managedappliances?includeHardwareInfo=true&id=" + Uri.EscapeDataString(nodeId ?? string.Empty));

        /// <summary>
        /// The empty route targets the base address itself.
        /// </summary>
        public Task<RENVITEC.InterfaceProvider.Rest.Api.Models.Environment.EnvironmentInfo> GetEnvironmentInfoAsync()
            => SendAsync<RENVITEC.InterfaceProvider.Rest.Api.Models.Environment.EnvironmentInfo>(HttpMethod.Get, string.Empty);

        /// <summary>
        /// The node id is escaped as one path segment, and the node's answer is deserialized back
        /// into the same model.
        /// </summary>
        public Task<AddAppliance> JoinAsync(string nodeId, AddAppliance appliance)
            => SendAsync<AddAppliance>(HttpMethod.Post, $"storage/nodes/{Uri.EscapeDataString(nodeId)}/add", appliance);

        /// <summary>
        /// Asks the node to leave one of its partners out; not waited for, as the partner left out may no longer call.
        /// </summary>
        public Task RemoveNodeAsync(DeleteAppliance deleteAppliance)
            => SendAsync<AsyncOperationResult>(HttpMethod.Delete, $"storage/nodes/{Uri.EscapeDataString(deleteAppliance.ApplianceId)}/remove", deleteAppliance);

        public Task<IEnumerable<AlertModel>> GetAlertsAsync(string nodeId) => GetRowsAsync<AlertModel>("events/alerts" + Query(nodeId));

        public Task<IEnumerable<PhysicalDisk>> GetDisksAsync(string nodeId) => GetRowsAsync<PhysicalDisk>("disks" + Query(nodeId));

        public Task<IEnumerable<StoragePool>> GetPoolsAsync(string nodeId) => GetRowsAsync<StoragePool>("pools" + Query(nodeId));

        public Task<IEnumerable<StorageVolume>> GetVolumesAsync(string nodeId) => GetRowsAsync<StorageVolume>("volumes" + Query(nodeId));

        /// <summary>
        /// Reads the body as a JSON object and converts its 'rows' array; for example,
        /// {"rows":[{..},{..}]} gives two items. An empty body or a missing rows property gives an
        /// empty list, and the envelope's other properties are ignored.
        /// </summary>
        public async Task<IEnumerable<T>> GetRowsAsync<T>(string route)
            => (await SendAsync<JObject>(HttpMethod.Get, route))?["rows"]?.ToObject<List<T>>() ?? new List<T>();

        public Task<LockIdentity> AcquireLockAsync(LockDescriptor lockDescriptor)
            => SendAsync<LockIdentity>(HttpMethod.Post, "managedappliances/acquireLock", lockDescriptor);

        /// <summary>
        /// Only the status matters: the response is disposed right away, and a non-success status
        /// throws from SendAsync.
        /// </summary>
        public async Task ReleaseLockAsync(string lockUid)
            => (await SendAsync(HttpMethod.Delete, $"managedappliances/releaseLock/{Uri.EscapeDataString(lockUid)}", null)).Dispose();

        #endregion

        #region File shares

        /// <summary>
        /// The file share methods block the calling thread on the async transport.
        /// </summary>
        public IEnumerable<UserInfoSMB> GetAvailableUsersSMB(string nodeId)
            => Send<List<UserInfoSMB>>(HttpMethod.Get, "fileservices/protocols/smb/availableUsers" + Query(nodeId));

        public FileShareDefaults GetFileSharesDefaults(string nodeId)
            => Send<FileShareDefaults>(HttpMethod.Get, "fileservices/defaults" + Query(nodeId));

        public IEnumerable<FileShareInfo> GetFileShares(string nodeId)
            => Send<List<FileShareInfo>>(HttpMethod.Get, "fileservices/shares" + Query(nodeId));

        public FileShareInfoSMB GetFileShareSMB(string nodeId, string shareId)
            => Send<FileShareInfoSMB>(HttpMethod.Get, $"fileservices/protocols/smb/shares/{Uri.EscapeDataString(shareId)}" + Query(nodeId));

        public FileShareInfoNFS GetFileShareNFS(string nodeId, string shareId)
            => Send<FileShareInfoNFS>(HttpMethod.Get, $"fileservices/protocols/nfs/shares/{Uri.EscapeDataString(shareId)}" + Query(nodeId));

        /// <summary>
        /// Create and update wait for the node's task and return the share as found in the task's
        /// result value.
        /// </summary>
        public FileShareInfoSMB CreateFileShareSMB(FileShareCreateParamsSMB pars)
            => RunTask<FileShareInfoSMB>(HttpMethod.Post, "fileservices/protocols/smb/shares", pars);

        public FileShareInfoNFS CreateFileShareNFS(FileShareCreateParamsNFS pars)
            => RunTask<FileShareInfoNFS>(HttpMethod.Post, "fileservices/protocols/nfs/shares", pars);

        public FileShareInfoSMB UpdateFileShareSMB(FileShareUpdateParamsSMB pars)
            => RunTask<FileShareInfoSMB>(HttpMethod.Put, "fileservices/protocols/smb/shares", pars);

        public FileShareInfoNFS UpdateFileShareNFS(FileShareUpdateParamsNFS pars)
            => RunTask<FileShareInfoNFS>(HttpMethod.Put, "fileservices/protocols/nfs/shares", pars);

        public ClientResponse RemoveFileShare(FileShareDeleteParams pars)
            => RunRemoval($"fileservices/protocols/{Protocol(pars.FileShareType)}/shares", pars);

        public FileShareReservationInfo ReservateFileShare(FileShareReservationParams pars)
            => RunTask<FileShareReservationInfo>(HttpMethod.Post, $"fileservices/protocols/{Protocol(pars.FileShareType)}/shares/reserveForUpdate", pars);

        /// <summary>
        /// Only a success status can come back here, since any other status throws
        /// ClientResponseException, so callers can tell cases apart only among 2xx codes.
        /// </summary>
        public HttpStatusCode HasFileShareReservationsSMB(string nodeId)
        {
            using var response = SendAsync(HttpMethod.Get, "fileservices/protocols/smb/shareReservations" + Query(nodeId), null).GetAwaiter().GetResult();
            return response.StatusCode;
        }

        public HttpStatusCode HasFileShareReservationsNFS(string nodeId)
        {
            using var response = SendAsync(HttpMethod.Get, "fileservices/protocols/nfs/shareReservations" + Query(nodeId), null).GetAwaiter().GetResult();
            return response.StatusCode;
        }

        /// <summary>
        /// Uses the same wait and status mapping as RemoveFileShare, through RunRemoval.
        /// </summary>
        public ClientResponse RemoveFileShareReservation(FileShareReservationDeleteParams pars)
            => RunRemoval($"fileservices/protocols/{Protocol(pars.FileShareType)}/shareReservations", pars);

        #endregion
    }
}
