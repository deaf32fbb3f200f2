/*
 * Stands for one partner node in the storage appliance interface and turns each call into a
 * request on the REST client held for that node. A client is taken from the partner clients cache
 * for every call, together with the service user. Reads map the partner's REST models onto local
 * types, either field by field or member by member through ByName. Changes go through RunAsync,
 * which waits for the partner's task, and are wrapped by DoneAsync or PoolChangeAsync.
 * UpdateInfoAsync caches the node record and version that HostName, IsServiceConfigured, Version
 * and the licence answer depend on, and it sets Status.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.DistributedLock;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using LanroLia.Storage.Management.RemoteClients;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using MiveRel.Service.Client.Common.Types;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using RemoteNodeClient;
using RestAppliance = RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RestLock = RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;
using RestNetwork = RENVITEC.InterfaceProvider.Rest.Api.Models.Network;
using RestPool = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;
using RestStorage = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RestVirtualDisk = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;
using RestVirtualVolume = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;
using RestVolumes = RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;
using RestVtl = RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

namespace LanroLia.Storage.Management.Storage.Remote
{
    /// <summary>
    /// A partner node of this node, reached through the REST service of its own VSA service with the node-to-node
    /// service user: its node information and version, licence, alerts, locks, disks, pools, volumes, virtual disks, VTL and
    /// network, read and changed through the same routes with the partner's node id (their licence checks are the partner's),
    /// and its removal from the cluster. A job without a route there fails with ManagedOnPartner.
    /// </summary>
    internal class RemoteStorageAppliance : IStorageAppliance
    {
        /// <summary>
        /// Format string whose {0} is filled with HostName by NotServed.
        /// </summary>
        private const string ManagedOnPartner = "The node '{0}' is a partner node: this operation is made on that node.";

        /// <summary>
        /// The local node's id; a mutual removal sends it to the partner so the partner drops this
        /// node.
        /// </summary>
        private readonly string _localNodeId;
        /// <summary>
        /// Asked for a client by this partner's Id on every call, through GetClientAsync.
        /// </summary>
        private readonly IPartnerClientsCache _clients;
        private readonly IPartnerServiceUserProvider _serviceUser;
        /// <summary>
        /// Callback supplied by the owner; DeleteApplianceAsync calls it with this partner's Id to
        /// drop it on this node.
        /// </summary>
        private readonly Action<string> _remove;
        /// <summary>
        /// The last node record the partner returned for this Id. It stays null until
        /// UpdateInfoAsync succeeds once, and it is kept when a later read has no matching record.
        /// </summary>
        private RENVITEC.InterfaceProvider.Rest.Api.Models.StorageNode _node;
        /// <summary>
        /// Null until UpdateInfoAsync reads the environment info, and null again if that info comes
        /// back null.
        /// </summary>
        private string _version;

        /// <summary>
        /// Only stores its arguments and makes no request, so until the first update Status is
        /// Online and HostName equals Ip.
        /// </summary>
        public RemoteStorageAppliance(string id, string ip, string localNodeId, IPartnerClientsCache clients, IPartnerServiceUserProvider serviceUser,
            Action<string> remove)
        {
            Id = id;
            Ip = ip;
            _localNodeId = localNodeId;
            _clients = clients;
            _serviceUser = serviceUser;
            _remove = remove;
        }

        public string Id { get; }
        public string Ip { get; }
        /// <summary>
        /// Falls back to the address until a node record has been read.
        /// </summary>
        public string HostName => _node?.NodeName ?? Ip;
        public bool IsLocal => false;
        public bool NeedReboot => false;
        public string Version => _version;
        public string ApplianceVersion => _version;
        /// <summary>
        /// No local licence service exists for a partner; callers reading this get null.
        /// </summary>
        public ILicenseService LicenseService => null;
        /// <summary>
        /// Starts Online and is changed only by UpdateInfoAsync: Offline when a read throws, Online
        /// when all reads succeed.
        /// </summary>
        public ApplianceStatusEnum Status { get; private set; } = ApplianceStatusEnum.Online;
        /// <summary>
        /// True once any node record has been read from the partner.
        /// </summary>
        public bool IsServiceConfigured => _node != null;
        public string[] Partners => Array.Empty<string>();
        /// <summary>
        /// Raised only at the end of a successful UpdateInfoAsync, with its forceSync flag.
        /// </summary>
        public event UpdateStorageInfo UpdateStorageInfoEvent;

        /// <summary>
        /// The service user is awaited first on every call, and the cache then returns or creates
        /// the client for this Id.
        /// </summary>
        private async Task<IPartnerNodeClient> GetClientAsync() => _clients.GetPartnerClientOrCreate(Id, await _serviceUser.GetServiceUserAsync());

        /// <summary>
        /// Reads the node information from the partner; the node is offline while it does not answer.
        /// </summary>
        public async Task UpdateInfoAsync(bool forceSync, ICommandContext context)
        {
            // The three reads run in order. If any of them throws, the node is marked Offline and
            // the same exception is rethrown, so callers still see the failure and the event is
            // skipped.
            try
            {
                var client = await GetClientAsync();
                // The nodes are asked for with this Id and the record with the same Id is picked.
                // If none matches, the earlier record stays in place.
                _node = (await client.GetStorageNodesAsync(Id)).FirstOrDefault(n => n.Id == Id) ?? _node;
                _version = (await client.GetEnvironmentInfoAsync())?.Version;
                Status = ApplianceStatusEnum.Online;
            }
            catch (Exception)
            {
                Status = ApplianceStatusEnum.Offline;
                throw;
            }
            UpdateStorageInfoEvent?.Invoke(forceSync);
        }

        /// <summary>
        /// Builds the node view from a licence read that also refreshes the cached node record.
        /// </summary>
        public async Task<DtoStorageNode> GetDtoStorageNodeAsync(bool includeNetworkAdapters, bool includeSshInfo, bool includeHardwareInfo, ICommandContext context)
        {
            DtoStorageNodeLicense license;
            // GetLicenseAsync runs UpdateInfoAsync. An unreachable partner therefore yields a
            // minimal node carrying GeneralError and the exception message instead of an
            // exception.
            try
            {
                license = await GetLicenseAsync(context);
            }
            catch (Exception ex)
            {
                return new DtoStorageNode { Uid = Id, Ip = Ip, NodeName = HostName, IsLocal = false,
                    AvailabilityStatusInfo = new DtoAvailabilityStatusInfo(DtoAvailabilityStatus.GeneralError, ex.Message) };
            }
            // Adapters are included only when asked and are null when the record or its adapter
            // list is missing. Hardware is carried over by member name.
            return new DtoStorageNode
            {
                Uid = Id, Ip = Ip, NodeName = HostName, IsLocal = false, License = license,
                NetworkAdapters = includeNetworkAdapters ? _node?.NetworkAdapters?.Select(ToAdapter).ToArray() : null,
                Hardware = includeHardwareInfo && _node?.Hardware != null ? ByName<DtoHardwareInfo>(_node.Hardware) : null
            };
        }

        /// <summary>
        /// Refreshes the node info on every call. LicenseNotInstalled is false only when the record
        /// says LicenceInstalled is exactly true, so a missing record or a null flag counts as not
        /// installed.
        /// </summary>
        public async Task<DtoStorageNodeLicense> GetLicenseAsync(ICommandContext context)
        {
            await UpdateInfoAsync(false, context);
            return new DtoStorageNodeLicense { LicenseNotInstalled = _node?.LicenceInstalled != true };
        }

        /// <summary>
        /// Passes a null context and does not catch, so a partner that does not answer makes this
        /// throw rather than return false.
        /// </summary>
        public async Task<bool> IsLicensedAsync() => !(await GetLicenseAsync(null)).LicenseNotInstalled;

        /// <summary>
        /// The partner's licence flags are not told over its REST service: a partner counts as not licensed for them.
        /// </summary>
        public Task<bool> IsHaLicensedAsync() => Task.FromResult(false);
        public Task<bool> IsNvmfHaLicensedAsync() => Task.FromResult(false);
        /// <summary>
        /// No plugin list is read from the partner; always an empty array.
        /// </summary>
        public Task<string[]> GetLicensedPluginsAsync() => Task.FromResult(Array.Empty<string>());

        /// <summary>
        /// Alerts for this node. The alert entity is converted by name with Enum.Parse, which
        /// throws for a name that DtoAlertType lacks, unlike As, which falls back to the default.
        /// </summary>
        public async Task<IEnumerable<DtoStorageAlert>> GetAlerts(ICommandContext context) =>
            (await (await GetClientAsync()).GetAlertsAsync(Id)).Select(a => new DtoStorageAlert
            {
                NodeId = a.NodeId, NodeName = a.NodeName, Entity = Enum.Parse<DtoAlertType>(a.Entity.ToString()), EntityName = a.EntityName, Description = a.Description
            }).ToList();

        /// <summary>
        /// Disks asked for by this partner's Id, with NodeId and NodeName always set from this
        /// appliance. Enums are mapped through As, and a null file system type becomes an empty
        /// string.
        /// </summary>
        public async Task<List<StoragePhysicalDisk>> GetPhysicalDiskAsync(string nodeId, ICommandContext context) =>
            (await (await GetClientAsync()).GetDisksAsync(Id)).Select(d => new StoragePhysicalDisk
            {
                Id = d.Id, Name = d.DiskName, SizeBytes = d.SizeBytes, MediaType = As<MediaType>(d.MediaType), State = As<PhysicalDiskState>(d.State),
                ControllerName = d.ControllerName, BusProtocol = d.BusProtocol, Model = d.Model, Serial = d.Serial, SlotNumber = d.SlotNumber,
                PoolName = d.PoolName, FileSystemType = d.FileSystemType ?? string.Empty, MountPoint = d.MountPoint, Label = d.Label, Path = d.Path,
                Type = d.Type, Origin = d.Origin, Used = d.Used, HardwareRaid = d.HardwareRaid, HotSpare = d.HotSpare, NodeId = Id, NodeName = HostName
            }).ToList();

        /// <summary>
        /// Null disk or hot-spare lists become empty lists. Each disk id returned serves as both
        /// DiskId and Name.
        /// </summary>
        public async Task<List<ApplianceStoragePool>> GetStoragePoolsAsync(ICommandContext context) =>
            (await (await GetClientAsync()).GetPoolsAsync(Id)).Select(p => new ApplianceStoragePool
            {
                Id = p.Id, Name = p.PoolName, FriendlyName = p.FriendlyName, Node = Id, PoolType = As<PoolType>(p.PoolType), RawCapacity = p.RawCapacity,
                UsableCapacity = p.UsableCapacity, FreeSpace = p.FreeSpace, NumberOfGroups = p.NumberOfGroups, HasVolumes = p.HasVolumes,
                Disks = (p.Disks ?? new List<string>()).Select(d => new ApplianceStoragePoolDisk { DiskId = d, Name = d }).ToList(),
                HotSpareDisks = (p.HotSpareDisks ?? new List<string>()).Select(d => new ApplianceStoragePoolDisk { DiskId = d, Name = d }).ToList()
            }).ToList();

        /// <summary>
        /// SizeBytes takes the partner's usable capacity. Node and NodeId both carry this partner's
        /// Id.
        /// </summary>
        public async Task<List<StorageVolume>> GetStorageVolumesAsync(ICommandContext context) =>
            (await (await GetClientAsync()).GetVolumesAsync(Id)).Select(v => new StorageVolume
            {
                NodeId = Id, Node = Id, NodeName = HostName, Id = v.Id, VolumeName = v.VolumeName, State = As<VolumeState>(v.State), Pool = v.Pool,
                SizeBytes = v.UsableCapacityBytes, FreeSpaceBytes = v.FreeSpaceBytes, Type = As<VolumeType>(v.Type), User = v.User,
                HasVirtualDisks = v.HasVirtualDisks, HasShares = v.HasShares, MountPoint = v.MountPoint, IsOldVersion = v.IsOldVersion
            }).ToList();

        /// <summary>
        /// Fetches the volumes anew and adds up their usable sizes; volumes of 100 and 50 bytes
        /// give Used = 150.
        /// </summary>
        public async Task<StorageUsage> GetStorageUsageAsync(ICommandContext context) =>
            new StorageUsage { Used = (await GetStorageVolumesAsync(context)).Sum(v => v.SizeBytes) };

        /// <summary>
        /// The partner's REST models carry the enums of the REST interface: the value of the same name.
        /// </summary>
        private static T As<T>(Enum value) where T : struct, Enum => Enum.TryParse<T>(value.ToString(), out var result) ? result : default;

        /// <summary>
        /// Only source key, lifetime and holder node are sent. The returned identity pairs the
        /// partner's lock Uid with this partner's Id and the caller's own descriptor.
        /// </summary>
        public async Task<LockIdentity> AcquireLockAsync(LockDescriptor lockDescriptor, ICommandContext context = null)
        {
            var identity = await (await GetClientAsync()).AcquireLockAsync(new RestLock.LockDescriptor
            {
                SourceKey = lockDescriptor.SourceKey, LockLifeTimeSec = lockDescriptor.LockLifeTimeSec, LockHolderNodeId = lockDescriptor.LockHolderNodeId
            });
            return new LockIdentity { Uid = identity.Uid, NodeId = Id, Descriptor = lockDescriptor };
        }

        /// <summary>
        /// The lock id is passed to the partner unchanged.
        /// </summary>
        public async Task ReleaseLockAsync(string lockId, ICommandContext context = null) => await (await GetClientAsync()).ReleaseLockAsync(lockId);

        /// <summary>
        /// Leaves the partner out of this node's cluster; a mutual removal first asks the partner to leave this node out
        /// (unless forced, a partner that cannot be asked stops the removal).
        /// </summary>
        public async Task DeleteApplianceAsync(DtoDeleteAppliance data, ICommandContext context)
        {
            // A mutual removal first asks the partner to drop the local node, with ForceRemove set
            // on the partner's side.
            if (data.MutualRemove)
            {
                try
                {
                    // Any failure here, including failing to get a client, is swallowed only when
                    // ForceRemove is set. Otherwise it propagates and the local removal below
                    // never runs.
                    await (await GetClientAsync()).RemoveNodeAsync(new RestAppliance.DeleteAppliance { ApplianceId = _localNodeId, ForceRemove = true });
                }
                catch (Exception) when (data.ForceRemove)
                {
                }
            }
            // Reached after a successful or forced mutual removal, or straight away when the
            // removal is not mutual.
            _remove(Id);
        }

        public override string ToString() => HostName;

        #region Forwarded to the partner's routes

        /// <summary>
        /// Query string appended to list routes, with the Id escaped; an Id of "a b" gives
        /// "?nodeId=a%20b".
        /// </summary>
        private string NodeQuery => "?nodeId=" + Uri.EscapeDataString(Id);

        /// <summary>
        /// Reads the rows of type T that the partner returns for the route.
        /// </summary>
        private async Task<IEnumerable<T>> RowsAsync<T>(string route) => await (await GetClientAsync()).GetRowsAsync<T>(route);

        /// <summary>
        /// Runs a route of the partner that does its work as a task there, and waits for the task; a task that fails there
        /// throws with its message.
        /// </summary>
        private async Task<PartnerTask> RunAsync(HttpMethod method, string route, object body) => await (await GetClientAsync()).RunTaskAsync(method, route, body);

        /// <summary>
        /// Success is always true here because a failed task arrives as an exception from RunAsync,
        /// not as a false result. The message is the task's own.
        /// </summary>
        private async Task<DtoOperationResult> DoneAsync(HttpMethod method, string route, object body) =>
            new DtoOperationResult(true, (await RunAsync(method, route, body)).Message);

        /// <summary>
        /// A pool change of the partner, its failure as a result as the local pool changes give it.
        /// </summary>
        private async Task<OperationResult<PoolIdentity, OperationStatusCode>> PoolChangeAsync(HttpMethod method, object body, string poolId)
        {
            // Every exception, including one from getting the client, becomes a false result with
            // INTERNAL and the exception message, so pool callers get a result rather than an
            // exception.
            try
            {
                await RunAsync(method, "pools", body);
                return new OperationResult<PoolIdentity, OperationStatusCode>(true, new PoolIdentity(poolId, Id), OperationStatusCode.Success, null);
            }
            catch (Exception ex)
            {
                return new OperationResult<PoolIdentity, OperationStatusCode>(false, new PoolIdentity(poolId, Id), OperationStatusCode.INTERNAL, ex.Message);
            }
        }

        /// <summary>
        /// Shared serializer for ByName. Its error handler marks every error as handled, so a
        /// member that fails to convert is skipped instead of aborting the whole carry-over.
        /// </summary>
        private static readonly JsonSerializer ByNameSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new MemberNameResolver(), Error = (sender, e) => e.ErrorContext.Handled = true
        });

        /// <summary>
        /// The partner's REST models and this library's types carry the same member names (the REST interface maps the one to
        /// the other by name, through the plugin's types): a value is carried over member by member, enums by name; a member
        /// that does not carry over keeps its default.
        /// </summary>
        private static T ByName<T>(object value) => JToken.FromObject(value, ByNameSerializer).ToObject<T>(ByNameSerializer);

        /// <summary>
        /// Makes JSON names equal to CLR member names, so a type and its counterpart meet on the
        /// same keys whatever naming attributes either carries.
        /// </summary>
        private class MemberNameResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                // OptOut is passed instead of the type's own mode, so members are not dropped by
                // an opt-in mode declared on the type.
                JsonProperty property = base.CreateProperty(member, MemberSerialization.OptOut);
                // Overrides any JSON name given by an attribute with the member's own name.
                property.PropertyName = member.Name;
                return property;
            }

            /// <summary>
            /// Gives every enum and nullable enum contract the name converter, so enums travel as
            /// names and land on the member of the same name on the other side.
            /// </summary>
            protected override JsonContract CreateContract(Type objectType)
            {
                JsonContract contract = base.CreateContract(objectType);
                if ((Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum)
                    contract.Converter = new EnumNameConverter();
                return contract;
            }
        }

        /// <summary>
        /// Attached only to enum contracts by the resolver, which is why CanConvert accepts any
        /// type.
        /// </summary>
        private class EnumNameConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => true;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(value.ToString());

            /// <summary>
            /// A null token yields null for nullable targets. Otherwise the name is parsed
            /// case-insensitively into the enum, or into the underlying enum of a nullable type.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                reader.Value == null ? null : Enum.Parse(Nullable.GetUnderlyingType(objectType) ?? objectType, reader.Value.ToString(), true);
        }

        /// <summary>
        /// Turns each priority entry into an object whose NodeId is the entry's Model and whose
        /// Priority is copied. A null list stays null.
        /// </summary>
        private static object NodeParams(IEnumerable<PriorityParamsModel<string>> nodes) => nodes?.Select(n => new { NodeId = n.Model, n.Priority }).ToArray();

        /// <summary>
        /// Collects name, size, nodes with priorities, cache mode and cache size into an anonymous
        /// object, which ByName then maps onto the REST create parameters.
        /// </summary>
        private static RestVirtualVolume.VirtualVolumeCreateParams CreateParams(HAVirtualDiskCreationParams createParams) =>
            ByName<RestVirtualVolume.VirtualVolumeCreateParams>(new
                { createParams.Name, createParams.SizeBytes, Nodes = NodeParams(createParams.Nodes), createParams.CacheMode, createParams.CacheSizeMb });

        /// <summary>
        /// The rescan body lists only this partner's Id.
        /// </summary>
        public Task<DtoOperationResult> RescanPhysicalDisksAsync(string nodeId, ICommandContext context) =>
            DoneAsync(HttpMethod.Post, "disks/rescan", new RestStorage.RescanDisksParams { NodesIds = new List<string> { Id } });
        public Task<DtoOperationResult> WipeDisksAsync(DtoWipeDisksParams dtoWipeDisksParams, ICommandContext context) =>
            DoneAsync(HttpMethod.Post, "disks/wipe", ByName<RestStorage.WipeDisksParams>(dtoWipeDisksParams));
        public Task<DtoOperationResult> DeleteDisksAsync(DtoDeleteDisksParams deleteDisksParams, ICommandContext cmdContext) =>
            DoneAsync(HttpMethod.Delete, "disks", ByName<RestStorage.DeleteDiskParams>(deleteDisksParams));

        /// <summary>
        /// The single pool is wrapped in a one-element list of pools. The result carries a null
        /// pool id because none is known before creation.
        /// </summary>
        public Task<OperationResult<PoolIdentity, OperationStatusCode>> CreatePoolAsync(CreationPoolParams creationPool, ICommandContext cmdContext) =>
            PoolChangeAsync(HttpMethod.Post, new RestPool.CreationPoolsParamsModel { Pools = new List<RestPool.CreationPoolParamsModel> { ByName<RestPool.CreationPoolParamsModel>(creationPool) } }, null);
        public Task<DtoOperationResult> EditPoolAsync(EditingPoolParams editingPoolParams, ICommandContext cmdContext)
        {
            // Disks is set by hand after the carry-over because the local member holding the disk
            // ids is named DisksId.
            var body = ByName<RestPool.EditingPoolParams>(editingPoolParams);
            body.Disks = editingPoolParams.DisksId;
            return DoneAsync(HttpMethod.Put, "pools", body);
        }
        public Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams, ICommandContext context) =>
            DoneAsync(HttpMethod.Put, "pools/rebuild", ByName<RestPool.RebuildPoolParams>(rebuildPoolParams));
        /// <summary>
        /// The result carries the requested PoolId, whether the change worked or not.
        /// </summary>
        public Task<OperationResult<PoolIdentity, OperationStatusCode>> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext) =>
            PoolChangeAsync(HttpMethod.Delete, ByName<RestPool.DeletePoolParams>(deletePoolParams), deletePoolParams.PoolId);

        /// <summary>
        /// Size is a string parsed with long.Parse while the body is built. A non-numeric size
        /// throws from this call before any request, and the pool id becomes a one-element string
        /// list.
        /// </summary>
        public Task<DtoOperationResult> CreateStorageVolumeAsync(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext) =>
            DoneAsync(HttpMethod.Post, "volumes", ByName<RestVolumes.CreateVolumesParams>(new
            {
                Volumes = new[] { new { PoolIds = new[] { createStorageVolumeParams.PoolId.ToString() }, VolumeName = createStorageVolumeParams.VolName,
                    VolumeSizeBytes = long.Parse(createStorageVolumeParams.Size), createStorageVolumeParams.VolumeType, NodeId = Id } }
            }));
        public Task<DtoOperationResult> EditStorageVolumeAsync(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext) =>
            DoneAsync(HttpMethod.Put, "volumes", new RestVolumes.EditVolumeParams { VolumeId = editStorageVolumeParams.VolumeId, NewSizeBytes = editStorageVolumeParams.NewSizeBytes, NodeId = Id });
        /// <summary>
        /// Only this one volume, tagged with this partner's Id, is sent for deletion.
        /// </summary>
        public Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext) =>
            DoneAsync(HttpMethod.Delete, "volumes", new RestVolumes.DeleteVolumeParams
                { Volumes = new List<RestVolumes.VolumeInfoModel> { new RestVolumes.VolumeInfoModel { NodeId = Id, VolumeId = deleteStorageVolumeParams.VolumeId.ToString() } } });
        /// <summary>
        /// No ids means no request. Otherwise each id is sent as "Id;volumeId", escaped, so node n1
        /// and volume v2 give "volume=n1%3Bv2". Only rows whose NodeId is this partner's are kept.
        /// </summary>
        public async Task<List<DtoVolumeDetails>> GetStorageVolumeInfoAsync(string[] volumeIds, ICommandContext context) => volumeIds.Length == 0
            ? new List<DtoVolumeDetails>()
            : (await (await GetClientAsync()).SendAsync<RestVolumes.VolumesInfoModel>(HttpMethod.Get,
                "volumes/info?" + string.Join("&", volumeIds.Select(v => "volume=" + Uri.EscapeDataString(Id + ";" + v)))))
            .Volumes.Where(v => v.NodeId == Id).Select(ByName<DtoVolumeDetails>).ToList();

        /// <summary>
        /// The owner of a partner's volume is set there by the volume's id.
        /// </summary>
        public async Task<DtoOperationResult> ConfigureHardenedRepositoryAsync(string mountPoint, string username)
        {
            // Takes the first volume whose mount point matches exactly. When none does, an
            // ArgumentException names the node and mount point, and no request is made.
            StorageVolume volume = (await GetStorageVolumesAsync(null)).FirstOrDefault(v => v.MountPoint == mountPoint)
                ?? throw new ArgumentException($"No volume of the node '{HostName}' is mounted at '{mountPoint}'.");
            return await DoneAsync(HttpMethod.Put, "volumes/assignUser", new RestVolumes.AssignUserToVolumeParams { VolumeId = volume.Id, UserName = username, NodeId = Id });
        }

        /// <summary>
        /// Delegates with false for the missing-LUN check.
        /// </summary>
        public Task<List<StorageVirtualVolume>> GetVirtualVolumes(ICommandContext context) => GetVirtualVolumes(false, context);
        public async Task<List<StorageVirtualVolume>> GetVirtualVolumes(bool needCheckMissingLun, ICommandContext context) =>
            (await RowsAsync<RestVolumes.VirtualVolume>("virtualdisks" + NodeQuery)).Select(v =>
            {
                StorageVirtualVolume volume = ByName<StorageVirtualVolume>(v);
                // The partner only says whether sessions exist, so the count is 1 or 0.
                volume.Sessions = v.HasSessions ? 1 : 0;
                return volume;
            }).ToList();
        /// <summary>
        /// Runs the create task and then reads the virtual volumes again, returning the first whose
        /// name matches, or null if none does.
        /// </summary>
        public async Task<StorageVirtualVolume> CreateSimpleVirtualDiskAsync(string nodeId, HAVirtualDiskCreationParams createParams, ICommandContext context)
        {
            await RunAsync(HttpMethod.Post, "virtualdisks/simple/create", CreateParams(createParams));
            return (await GetVirtualVolumes(context)).FirstOrDefault(v => v.VolumeName == createParams.Name);
        }
        /// <summary>
        /// Sends the same body as a simple create. The partner nodes come from the creation
        /// parameters' own node list.
        /// </summary>
        public Task CreateHaVirtualDiskAsync(HAVirtualDiskCreationParams createParams, List<MiverelStorageNodeParam> targetNodes, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/ha/create", CreateParams(createParams));
        /// <summary>
        /// Success is true whenever the task completes; a failing task throws instead. The message
        /// is the task's.
        /// </summary>
        public async Task<MiverelOperationResult> DeleteVirtualVolumeAsync(string nodeId, VirtualVolumeDeleteParams deleteParams, ICommandContext context) =>
            new MiverelOperationResult(true, (await RunAsync(HttpMethod.Delete, "virtualdisks",
                new RestVirtualVolume.VirtualVolumeDeleteParamsModel { VirtualVolumeName = deleteParams.VirtualVolumeName, NodeId = Id })).Message);
        /// <summary>
        /// NodeId is set after the carry-over so the partner acts on its own disk, and the disk id
        /// is escaped into the route. True is returned only after the task succeeds; failure
        /// throws.
        /// </summary>
        public async Task<bool> ChangeDiskSizeAsync(VirtualVolumeEditParams virtualVolumeEditParams, ICommandContext context)
        {
            var body = ByName<RestVirtualVolume.VirtualVolumeEditParams>(virtualVolumeEditParams);
            body.NodeId = Id;
            await RunAsync(HttpMethod.Post, "virtualdisks/" + Uri.EscapeDataString(virtualVolumeEditParams.DiskId), body);
            return true;
        }
        public Task<DtoOperationResult> ChangeAccessRightsAsync(ChangeAccessRightsParams changeAccessRightsParams, ICommandContext context) =>
            DoneAsync(HttpMethod.Post, "virtualdisks/accessRights", ByName<RestVirtualDisk.ChangeAccessRightsParamsModel>(changeAccessRightsParams));
        /// <summary>
        /// These synchronous members block on the partner's task. GetAwaiter().GetResult() rethrows
        /// the task's exception directly rather than wrapped in an AggregateException.
        /// </summary>
        public void SyncHaDevice(DtoHaSynchronizationParams syncParams, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/ha/synchronization", ByName<RestVirtualDisk.HaSynchronizationParams>(syncParams)).GetAwaiter().GetResult();
        public void MarkSynchronized(DtoHaSynchronizationParams syncParams, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/ha/markSynchronization", ByName<RestVirtualDisk.HaSynchronizationParams>(syncParams)).GetAwaiter().GetResult();
        public void EditHaSynchronizationPriority(DtoEditHaSyncPriority editParams) =>
            RunAsync(HttpMethod.Post, "virtualdisks/ha/syncPriority", ByName<RestVirtualDisk.EditHaSyncPriority>(editParams)).GetAwaiter().GetResult();
        public Task SwitchMaintenanceModeAsync(DtoEditMaintenanceMode editParams) =>
            RunAsync(HttpMethod.Post, "virtualdisks/ha/maintenanceMode", ByName<RestVirtualDisk.EditMaintenanceModeParams>(editParams));
        /// <summary>
        /// The result info is read from the finished task's value. Nodes are mapped through
        /// NodeParams.
        /// </summary>
        public async Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(DtoAddHaPartnerParams addParams, MiverelStorageNodeParam[] targetNodes, StorageVirtualVolume device, ICommandContext context) =>
            (await RunAsync(HttpMethod.Post, "virtualdisks/ha/addPartner", ByName<RestVirtualDisk.HaPartnerAddParams>(new
            {
                NodeId = Id, addParams.DiskId, addParams.SynchronizationJournalVolumeId, addParams.SynchronizationJournalType, addParams.FailoverStrategy,
                Nodes = NodeParams(addParams.Nodes)
            }))).Value<DtoAddPartnerResultInfo>();
        public Task RemoveHaPartnerAsync(DtoDeleteHaPartnerParams deleteParams, StorageVirtualVolume virtualDisk, ICommandContext context) =>
            RunAsync(HttpMethod.Delete, "virtualdisks/ha/removePartner", ByName<RestVirtualDisk.HaPartnerDeleteParams>(deleteParams));
        /// <summary>
        /// The iSCSI channel list and the NVMf channel config both go to the same route with the
        /// same REST type.
        /// </summary>
        public Task ChangeHaCommunicationChannelsAsync(string virtualVolumeId, IEnumerable<IscsiHaCommunicationChannelsConfig> channelsConfigs, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/ha/changeChannels", ByName<RestVirtualVolume.HaCommunicationChannelsConfig>(
                new { VirtualDiskId = virtualVolumeId, PartnersCommunicationChannels = channelsConfigs }));
        public Task ChangeNvmfHaCommunicationChannelsAsync(HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/ha/changeChannels", ByName<RestVirtualVolume.HaCommunicationChannelsConfig>(haCommunicationChannelsConfig));
        public Task ChangePartnerHaChannelsAsync(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/ha/changeNvmfPartnerChannels", ByName<RestVirtualVolume.PartnerHaCommunicationChannelsConfig>(haCommunicationChannelsConfig));
        public Task<DtoOperationResult> ChangeHaSyncStrategyAsync(DtoStorageChangeSyncStrategyParams changeParams, ICommandContext context) =>
            DoneAsync(HttpMethod.Post, "virtualdisks/ha/syncStrategy", ByName<RestVirtualDisk.ChangeSyncStrategyModel>(changeParams));
        public Task CreateSimpleNvmfVirtualDiskAsync(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/swstandalonenvmf/create", ByName<RestVirtualVolume.NvmfVirtualVolumeCreationParams>(creationParams));
        public Task CreateHaNvmfVirtualDisk(HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/swhanvmf/create", ByName<RestVirtualVolume.HaNvmfVirtualVolumeCreationParams>(creationParams));
        public Task CreateNvmfHaPartnerDeviceAsync(NvmfHaDeviceCreationParams haDeviceParams, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/swhanvmf/createPartner", ByName<RestVirtualVolume.NvmfHaDeviceCreationParams>(haDeviceParams));
        public Task RemoveHaNvmfPartnerDeviceAsync(NvmfHaPartnerDeletionParams partnerDeletionParams, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "virtualdisks/swhanvmf/removePartner", ByName<RestVirtualVolume.NvmfHaPartnerDeletionParams>(partnerDeletionParams));
        /// <summary>
        /// Sends no body; the partner prepares its own SPDK environment.
        /// </summary>
        public Task PrepareSpdkEnvironmentAsync(ICommandContext context) => RunAsync(HttpMethod.Post, "virtualdisks/swhanvmf/prepareSpdkEnvironment", null);

        /// <summary>
        /// Fields that do not match by name are filled after the carry-over: the IQN from the
        /// target name, the tape count from the tape list, and slot counts that are 0 when missing.
        /// </summary>
        public async Task<List<DtoStorageVTLDevice>> GetVTLDevices(ICommandContext context) =>
            (await RowsAsync<RestVtl.VTLDeviceModel>("vtl" + NodeQuery)).Select(d =>
            {
                DtoStorageVTLDevice device = ByName<DtoStorageVTLDevice>(d);
                device.NodeName = HostName;
                device.IQN = d.TargetName;
                device.Tapes = d.TapesInfo?.Count ?? 0;
                device.Slots = new DtoStorageVTLDeviceSlots
                    { StorageSlots = d.Slots?.Storage ?? 0, AvailableSlots = d.Slots?.Available ?? 0, DriveSlots = d.Slots?.Drive ?? 0, ImportExportSlots = d.Slots?.ImportExport ?? 0 };
                return device;
            }).ToList();
        /// <summary>
        /// VTL ids are escaped into the routes.
        /// </summary>
        public Task AddVtlTapeAsync(string vtlId, DTO.VTL.DtoAddVTLTapeParams addVTLTapeParams, ICommandContext context) =>
            RunAsync(HttpMethod.Post, $"vtl/{Uri.EscapeDataString(vtlId)}/tapes", ByName<RestVtl.AddVTLTapeParams>(addVTLTapeParams));
        public Task CreateVTLDeviceAsync(DTO.VTL.DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "vtl", ByName<RestVtl.CreateVTLDeviceParams>(createVTLDeviceParams));
        public Task DeleteVTLDeviceAsync(DTO.VTL.DtoDeleteVTLDeviceParams deleteVTLDeviceParams, ICommandContext context) =>
            RunAsync(HttpMethod.Delete, $"vtl/{Uri.EscapeDataString(deleteVTLDeviceParams.VtlId)}", ByName<RestVtl.DeleteVTLDeviceParams>(deleteVTLDeviceParams));
        public Task WriteProtectOfTapesAsync(DTO.VTL.DtoStorageWriteProtectTapeParams writeProtectTapeParams, ICommandContext context) =>
            RunAsync(HttpMethod.Put, $"vtl/{Uri.EscapeDataString(writeProtectTapeParams.VtlId)}/tape/writeProtect", ByName<RestVtl.WriteProtectTapeInfo>(writeProtectTapeParams));
        public Task MoveVTLTapesAsync(DTO.VTL.DtoStorageMoveVTLTapeParams moveVTLTapeParams, ICommandContext context) =>
            RunAsync(HttpMethod.Put, $"vtl/{Uri.EscapeDataString(moveVTLTapeParams.VtlId)}/tape/move", ByName<RestVtl.MoveVTLTapeInfo>(moveVTLTapeParams));
        public Task DeleteVtlTapesAsync(DTO.VTL.DtoStorageDeleteVtlTapesParams deleteVtlTapesParams, ICommandContext context) =>
            RunAsync(HttpMethod.Delete, $"vtl/{Uri.EscapeDataString(deleteVtlTapesParams.VtlId)}/tapes", ByName<RestVtl.DeleteVtlTapeInfo>(deleteVtlTapesParams));

        /// <summary>
        /// One entry per adapter, each tagged with this partner's Id.
        /// </summary>
        public async Task<IEnumerable<RdmaNodeSupportInfo>> GetRdmaSupportAsync() =>
            (await RowsAsync<RestNetwork.RdmaSupportInfo>("network/adapters/checkRdmaSupport" + NodeQuery))
            .Select(r => new RdmaNodeSupportInfo { AdapterName = r.AdapterName, RdmaSupport = r.SupportRdma, NodeId = Id }).ToList();
        /// <summary>
        /// Adapters are read fresh on each call and mapped through ToAdapter.
        /// </summary>
        public async Task<NodeNetwork> GetNodeNetworkAsync() => new NodeNetwork
        {
            Id = Id, Name = HostName,
            Adapters = (await RowsAsync<RestNetwork.NetworkAdapter>("network/adapters" + NodeQuery)).Select(ToAdapter).ToList()
        };

        private DtoNetworkAdapter ToAdapter(RestNetwork.NetworkAdapter networkAdapter)
        {
            // Name and description come from members named differently, so they are set after the
            // by-name carry-over; HostId is always this partner's Id.
            DtoNetworkAdapter adapter = ByName<DtoNetworkAdapter>(networkAdapter);
            adapter.Name = networkAdapter.NetworkName;
            adapter.Description = networkAdapter.NetworkDescription;
            adapter.HostId = Id;
            return adapter;
        }
        /// <summary>
        /// Reads the network again and returns the first adapter with the management role, or null
        /// if there is none.
        /// </summary>
        public async Task<DtoNetworkAdapter> GetManagementAdapter() =>
            (await GetNodeNetworkAsync()).Adapters.FirstOrDefault(a => a.Role == DtoNetworkAdapterRoleType.Management);
        /// <summary>
        /// The single node's settings are wrapped in a one-element array, as the REST type carries
        /// a list.
        /// </summary>
        public Task ChangeNodeNetworkAdapterSettingsAsync(NodeNetworkAdapterSettings settings, ICommandContext context) =>
            RunAsync(HttpMethod.Post, "network/adapters", ByName<RestNetwork.NodesNetworkAdapterSettings>(new { NodeNetworkAdapterSettings = new[] { settings } }));
        /// <summary>
        /// The adapter id is sent as the adapter's Name together with the new role, and the call
        /// blocks until the partner's task ends.
        /// </summary>
        public void ChangeAdapterRole(string adapterId, DtoNetworkAdapterRoleType role) =>
            ChangeNodeNetworkAdapterSettingsAsync(new NodeNetworkAdapterSettings { NodeId = Id, AdapterSettings = new[] { new DtoNetworkAdapterSettings { Name = adapterId, Role = role } } }, null)
                .GetAwaiter().GetResult();

        #endregion

        #region Without a route on the partner

        /// <summary>
        /// Jobs that the partner's REST service has no route for (licence activation, SSH key and service, configuration export and
        /// import, SPDK settings, host name) are made on the partner itself, as are its virtual disk availability counts (its own
        /// home view widget, which would ask this node in turn) and adding or removing nodes of its own cluster.
        /// </summary>
        private InvalidOperationException NotServed() => new InvalidOperationException(string.Format(ManagedOnPartner, HostName));

        /// <summary>
        /// These members are expression-bodied with throw and not async. A caller therefore gets
        /// the exception at the call itself, not as a faulted task.
        /// </summary>
        public Task<string> GetSshPublicKeyAsync() => throw NotServed();
        public LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload, ICommandContext context) => throw NotServed();
        public void RemoveStorageNode(string nodeId, ICommandContext context) => throw NotServed();
        public Task<DtoStorageVirtualDiskAvailabilityData> GetVirtualDiskAvailabilityDataAsync(ICommandContext context) => throw NotServed();
        public Task AddStorageApplianceAsync(DtoApplianceCredentials credentials, ICommandContext context) => throw NotServed();
        public Task ChangeSshServiceStateAsync(bool serviceState, ICommandContext context) => throw NotServed();
        public Task<SpdkSettings> GetSpdkSettingsAsync() => throw NotServed();
        public Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings) => throw NotServed();
        public Task<DtoApplianceConfiguration> GetApplianceConfiguration() => throw NotServed();
        public void ImportApplianceConfiguration(DtoApplianceConfiguration configuration) => throw NotServed();
        public void ChangeHostNetwokrSettings(string newHostName, ICommandContext context) => throw NotServed();

        #endregion
    }
}
