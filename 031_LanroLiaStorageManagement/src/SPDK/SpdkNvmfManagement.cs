/*
 * Manages one node's SPDK NVMe-oF target by running the target's rpc.py through a command
 * executor, and for HA devices and service control through an SpdkClient built on the same
 * executor. Pools are lvstores on a single NVMe bdev or on a raid bdev named after the pool,
 * volumes are lvols, and LUNs are NVMe-oF subsystems with one namespace and TCP listeners. Every
 * rpc call goes through Rpc, which quotes the arguments, checks the result and parses the JSON
 * output. The async members mostly wrap blocking calls in Task.Run, and the node id decides which
 * HA channels become listeners here.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.SPDK.SpdkFactory;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Spdk.Client;
using Spdk.Client.CommandExecutor;
using Spdk.Client.Exceptions;
using Spdk.Client.Interfaces;
using Spdk.Client.Models;

namespace LanroLia.Storage.Management.SPDK
{
    /// <summary>
    /// The node's SPDK NVMe-oF target: pools (raid bdev + lvstore), volumes (lvols) and LUNs (NVMe-oF
    /// subsystems), driven through the target's rpc.py and the Spdk.Client scripts with one command
    /// executor (local bash, ssh or http).
    /// </summary>
    internal class SpdkNvmfManagement : ISpdkNvmfManagement, ISpdkNvmfChanger
    {
        /// <summary>
        /// Relative to the service path, so rpc.py is found at ServicePath/scripts/rpc.py.
        /// </summary>
        private const string RpcScript = "scripts/rpc.py";
        /// <summary>
        /// Every subsystem NQN built here is this prefix plus the target name, or plus the LUN name
        /// when the target name is null.
        /// </summary>
        private const string NqnPrefix = "nqn.2016-06.io.spdk:";
        private const string HaHeaderFolder = "ha_headers";

        private readonly ICommandExecutor _commandExecutor;
        private readonly ServiceInitParams _serviceParams;
        /// <summary>
        /// Compared with each channel's NodeId in SetListeners; only matching channels are listened
        /// on.
        /// </summary>
        private readonly string _nodeId;
        private readonly SpdkClient _spdkClient;
        private readonly SpdkSettingsProvider _settingsProvider;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public SpdkNvmfManagement(ICommandExecutor commandExecutor, ServiceInitParams serviceParams, string settingsPath, string nodeId)
        {
            _nodeId = nodeId;
            _commandExecutor = commandExecutor;
            _serviceParams = serviceParams;
            // The client shares the command executor, so its calls run on the same host or remote
            // end as rpc.py.
            _spdkClient = SpdkClient.CreateInstance(new ClientSettings(commandExecutor));
            _settingsProvider = new SpdkSettingsProvider(_spdkClient, settingsPath);
        }

        #region Queries

        /// <summary>
        /// NVMe bdevs of the target; a bdev claimed by a raid or lvstore is in use.
        /// </summary>
        public IEnumerable<StorageHostPhysicalDisk> GetPhysicalDisks()
        {
            // Only bdevs with NVMe driver data count as disks. Size is blocks times block size, so
            // 1,000,000 blocks of 512 bytes give 512,000,000 bytes, and a claimed bdev is InUse.
            return Rpc("bdev_get_bdevs").Children<JObject>()
                .Where(p => p["driver_specific"]?["nvme"] != null)
                .Select(p => new StorageHostPhysicalDisk
                {
                    Id = (string)p["name"],
                    Name = (string)p["name"],
                    SizeBytes = (long)p["num_blocks"] * (long)p["block_size"],
                    State = (bool?)p["claimed"] == true ? PhysicalDiskState.InUse : PhysicalDiskState.Ready
                }).ToList();
        }

        public IEnumerable<HostStoragePool> GetPools()
        {
            return Rpc("bdev_lvol_get_lvstores").Children<JObject>()
                .Select(p => new HostStoragePool
                {
                    Id = (string)p["uuid"],
                    Name = (string)p["name"],
                    FriendlyName = (string)p["name"],
                    Type = StorageType.CSAL
                }).ToList();
        }

        public IEnumerable<SpdkVolume> GetVolumes()
        {
            // The short name is the part after the last slash of the first alias, so "pool1/vol1"
            // gives "vol1"; a bdev without aliases uses its bdev name. Each volume's pool id is
            // its lvstore UUID.
            return Rpc("bdev_get_bdevs").Children<JObject>()
                .Where(p => p["driver_specific"]?["lvol"] != null)
                .Select(p => new SpdkVolume
                {
                    Id = (string)p["name"],
                    Name = ((string)p["aliases"]?.FirstOrDefault() ?? (string)p["name"]).Split('/').Last(),
                    PoolId = (string)p["driver_specific"]["lvol"]["lvol_store_uuid"],
                    SizeBytes = (long)p["num_blocks"] * (long)p["block_size"]
                }).ToList();
        }

        public IEnumerable<SpdkHaVirtualVolume> GetVirtualVolumes()
        {
            // Only subsystems of subtype NVMe are read, which leaves out the discovery subsystem;
            // the model number is the LUN name that CreateLun and CreateHaDeviceAsync set with -d.
            return Rpc("nvmf_get_subsystems").Children<JObject>()
                .Where(p => (string)p["subtype"] == "NVMe")
                .Select(p =>
                {
                    // Only the first listener and the first namespace are reported; Port stays
                    // null when the service id is missing or is not a number.
                    var listener = p["listen_addresses"]?.FirstOrDefault();
                    string bdev = (string)p["namespaces"]?.FirstOrDefault()?["bdev_name"];
                    // Both names take the namespace's bdev, which for an HA LUN is the HA device
                    // and for a plain LUN the volume; RemoveLunAsync checks it against the
                    // client's HA info.
                    return new SpdkHaVirtualVolume
                    {
                        Name = (string)p["model_number"],
                        VolumeNqn = (string)p["nqn"],
                        SerialNumber = (string)p["serial_number"],
                        LogicalVolumeName = bdev,
                        HaDeviceName = bdev,
                        Ip = (string)listener?["traddr"],
                        Port = int.TryParse((string)listener?["trsvcid"], out int port) ? port : null
                    };
                }).ToList();
        }

        #endregion Queries

        #region Changes

        public HostStoragePool CreatePool(SpdkCreationPoolParams poolParams)
        {
            // One disk carries the lvstore itself; several are joined in a raid bdev first.
            string baseBdev = poolParams.DiskNames.Count == 1 ? poolParams.DiskNames[0] : poolParams.PoolName + "_raid";
            // The raid name PoolName_raid is what RemovePool later recognises in order to delete
            // the raid; all disk names go into one quoted -b argument, separated by spaces.
            if (poolParams.DiskNames.Count > 1)
            {
                Rpc("bdev_raid_create", "-n", baseBdev, "-r", poolParams.RaidLevel.ToString(), "-z",
                    poolParams.StripSizeKb.ToString(), "-b", string.Join(" ", poolParams.DiskNames));
            }

            var args = new List<string> { baseBdev, poolParams.PoolName };
            if (poolParams.ClusterSizeBytes.HasValue)
                args.AddRange(new[] { "-c", poolParams.ClusterSizeBytes.Value.ToString() });
            if (poolParams.ClearMethod.HasValue)
                args.AddRange(new[] { "--clear-method", poolParams.ClearMethod.Value.ToString() });
            // rpc.py prints the new lvstore's UUID as a JSON string, and that UUID becomes the
            // pool id.
            string uuid = (string)Rpc("bdev_lvol_create_lvstore", args.ToArray());

            return new HostStoragePool { Id = uuid, Name = poolParams.PoolName, FriendlyName = poolParams.PoolName, Type = StorageType.CSAL };
        }

        /// <summary>
        /// Removes the lvstore and then the raid bdev under it, if the pool was built on one.
        /// </summary>
        public void RemovePool(PoolDeleteParams deleteParams)
        {
            // Single throws unless exactly one lvstore has that UUID; the record is read before
            // the deletion because its base_bdev and name are gone afterwards.
            var lvstore = Rpc("bdev_lvol_get_lvstores", "-u", deleteParams.PoolId).Children<JObject>().Single();
            Rpc("bdev_lvol_delete_lvstore", "-u", deleteParams.PoolId);

            string baseBdev = (string)lvstore["base_bdev"];
            // A single-disk pool's base bdev is the disk itself and fails this name check, so the
            // disk is left in place.
            if (baseBdev == (string)lvstore["name"] + "_raid")
                Rpc("bdev_raid_delete", baseBdev);
        }

        public void CreateVolume(VolumeCreationParams creationParams)
        {
            // Bytes are rounded up to whole MiB: 1 byte gives 1, 1,048,576 gives 1 and 1,048,577
            // gives 2.
            long sizeMb = (creationParams.VolumeSizeBytes + (1 << 20) - 1) >> 20;
            Rpc("bdev_lvol_create", "-u", creationParams.PoolId, creationParams.VolumeName, sizeMb.ToString());
        }

        public void RemoveVolume(VolumeDeleteParams deleteParams)
        {
            Rpc("bdev_lvol_delete", deleteParams.VolumeId);
        }

        public void ResizeVolume(string volumeId, long newSizeBytes)
        {
            long sizeMb = (newSizeBytes + (1 << 20) - 1) >> 20;
            Rpc("bdev_lvol_resize", volumeId, sizeMb.ToString());
        }

        /// <summary>
        /// Exposes the volume as a new NVMe-oF subsystem listening on the given address.
        /// </summary>
        public SpdkVirtualVolume CreateLun(LunCreationParams creationParams)
        {
            // -a lets any host connect and -s sets a 20-character hex serial cut from a new GUID;
            // -d stores the LUN name as the model number, which GetVirtualVolumes reads back.
            string nqn = NqnPrefix + (creationParams.TargetName ?? creationParams.Name);
            Rpc("nvmf_create_subsystem", nqn, "-a", "-s", Guid.NewGuid().ToString("N").Substring(0, 20), "-d", creationParams.Name);
            Rpc("nvmf_subsystem_add_ns", nqn, creationParams.VolumeId);
            AddListener(nqn, creationParams.Ip, creationParams.Port);

            return new SpdkVirtualVolume
            {
                Name = creationParams.Name,
                VolumeNqn = nqn,
                LogicalVolumeName = creationParams.VolumeId,
                Ip = creationParams.Ip,
                Port = creationParams.Port
            };
        }

        public void RemoveLun(LunDeleteParams deleteParams)
        {
            Rpc("nvmf_delete_subsystem", deleteParams.Nqn);
        }

        public SpdkSettings GetSettings()
        {
            return _settingsProvider.GetSettings();
        }

        public SpdkSettings ChangeSettings(SpdkSettings settings)
        {
            return _settingsProvider.ChangeSettings(settings);
        }

        /// <summary>
        /// Starts the target service, or restarts it with the parameters it was started with.
        /// </summary>
        public void ReinitializeService()
        {
            if (_spdkClient.IsInitialized)
                _spdkClient.ReinitializeService();
            else
                _spdkClient.InitializeService(_serviceParams);
        }

        #endregion Changes

        #region ISpdkNvmfChanger

        /// <summary>
        /// Each wrapper runs the blocking rpc work on the thread pool.
        /// </summary>
        public Task<HostStoragePool> CreatePoolAsync(SpdkCreationPoolParams poolParams) => Task.Run(() => CreatePool(poolParams));

        public Task RemovePoolAsync(PoolDeleteParams deleteParams) => Task.Run(() => RemovePool(deleteParams));

        public Task CreateVolumeAsync(VolumeCreationParams creationParams) => Task.Run(() => CreateVolume(creationParams));

        public Task RemoveVolumeAsync(VolumeDeleteParams deleteParams) => Task.Run(() => RemoveVolume(deleteParams));

        public Task<SpdkVirtualVolume> CreateSimpleLunAsync(LunCreationParams creationParams) => Task.Run(() => CreateLun(creationParams));

        /// <summary>
        /// Stages as LunCreationStage names them: bdev over the volume, subsystem, HA header and
        /// device (with the partner node), then the listener. The handler runs once the local
        /// subsystem exists.
        /// </summary>
        public async Task<SpdkVirtualVolume> CreateHaLun(HaLunCreationParams creationParams, Func<Task> localLunCreatedHandler, ICommandContext context)
        {
            // The HA device is named after the LUN with an "_ha" suffix.
            var lun = await CreateHaDeviceAsync(creationParams, creationParams.Name + "_ha", localLunCreatedHandler);
            return lun;
        }

        public Task<SpdkVirtualVolume> CreateHaPartnerDevice(HaDeviceCreationParams haDeviceParams)
        {
            // A partner device is named by the caller and has no handler, so its listener is added
            // right after its namespace.
            return CreateHaDeviceAsync(haDeviceParams, haDeviceParams.HaDeviceName, null);
        }

        public async Task<SpdkHaVirtualVolume> RemoveLunAsync(LunDeleteParams deleteParams, ICommandContext context)
        {
            // The subsystem is looked up before it is deleted, because its namespace names the HA
            // device to remove; an unknown NQN gives null, while RemoveLun still runs.
            var lun = (await Task.Run(GetVirtualVolumes)).FirstOrDefault(p => p.VolumeNqn == deleteParams.Nqn);
            await Task.Run(() => RemoveLun(deleteParams));
            // The bdev is deleted only when the client is running and reports HA info for it, so a
            // plain LUN's volume is kept.
            if (lun?.HaDeviceName != null && _spdkClient.IsInitialized && _spdkClient.GetHAInfo(lun.HaDeviceName) != null)
                _spdkClient.DeleteBDev(lun.HaDeviceName);
            return lun;
        }

        /// <summary>
        /// The HA device's channels on this node are the listener addresses of its subsystem: the
        /// channels of this node in the config are added, the other listeners removed.
        /// </summary>
        public Task ChangeHaCommunicationChannelsAsync(HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context)
        {
            // The virtual disk id serves as the subsystem NQN.
            return Task.Run(() => SetListeners(haCommunicationChannelsConfig.VirtualDiskId, haCommunicationChannelsConfig.PartnersCommunicationChannels));
        }

        public Task ChangePartnerHaChannelsAsync(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig)
        {
            // Each partner channel names the node it listens on.
            var nodesChannels = haCommunicationChannelsConfig.PartnersCommunicationChannels.SelectMany(p => p.HaCommunicationChannels)
                .Select(c => new IscsiHaCommunicationChannelsConfig { NodeId = c.NodeId, HaCommunicationChannels = new[] { new HaCommunicationChannel { Ip = c.Ip, Port = c.Port, Type = c.Type } } });
            // Every partner channel was flattened into a one-channel config under its own node id,
            // so SetListeners keeps only this node's channels.
            return Task.Run(() => SetListeners(haCommunicationChannelsConfig.VirtualDiskId, nodesChannels));
        }

        Task<SpdkSettings> ISpdkNvmfChanger.GetSettings() => _settingsProvider.GetSettingsAsync();

        public Task<SpdkSettings> ChangeSettingsAsync(SpdkSettings settings) => _settingsProvider.ChangeSettingsAsync(settings);

        public Task ReinitializeServiceAsync() => Task.Run(ReinitializeService);

        /// <summary>
        /// Starts the target service if it does not run yet and creates its TCP transport, which
        /// every NVMe-oF listener needs.
        /// </summary>
        public Task PrepareEnvironmentAsync() => Task.Run(() =>
        {
            if (!_spdkClient.IsInitialized)
                _spdkClient.InitializeService(_serviceParams);
            // The transport call runs on every preparation, whether or not the service was already
            // running.
            _spdkClient.InitializeTransport(Spdk.Client.Models.Enums.TransportTypeEnum.TCPTransport);
        });

        #endregion ISpdkNvmfChanger

        /// <summary>
        /// Serves both the local HA LUN and the partner device; the steps run in order with no
        /// cleanup, so a failure leaves the earlier steps in place.
        /// </summary>
        private async Task<SpdkVirtualVolume> CreateHaDeviceAsync(HaLunCreationParams creationParams, string haName, Func<Task> localLunCreatedHandler)
        {
            string nqn = NqnPrefix + (creationParams.TargetName ?? creationParams.Name);
            await Task.Run(() =>
            {
                // A serial number from the params is used as is; only a null one is replaced by 20
                // hex characters of a new GUID.
                Rpc("nvmf_create_subsystem", nqn, "-a", "-s", creationParams.SerialNumber ?? Guid.NewGuid().ToString("N").Substring(0, 20), "-d", creationParams.Name);
                // The HA device is built over the volume, with its header file under
                // ServicePath/ha_headers named after the HA device, and it links the local and
                // partner node ids and IPs.
                _spdkClient.CreateHA(new CreateHAParams
                {
                    DeviceId = creationParams.DeviceId,
                    HeaderPath = Path.Combine(_serviceParams.ServicePath, HaHeaderFolder, haName),
                    NQN = nqn,
                    DeviceName = creationParams.VolumeId,
                    HA_Name = haName,
                    LocalNodeId = creationParams.LocalHaNodeId,
                    RemoteNodeId = creationParams.PartnerHaNodeId,
                    LocalIp = creationParams.Ip,
                    PartnerIp = creationParams.PartnerIp
                });
                // The namespace is the HA device, not the volume, so host I/O passes through it.
                Rpc("nvmf_subsystem_add_ns", nqn, haName);
            });
            // The handler runs after the subsystem and namespace exist but before any listener, so
            // hosts cannot connect yet.
            if (localLunCreatedHandler != null)
                await localLunCreatedHandler();
            await Task.Run(() => AddListener(nqn, creationParams.Ip, creationParams.Port));

            return new SpdkVirtualVolume
            {
                Name = creationParams.Name,
                VolumeNqn = nqn,
                LogicalVolumeName = creationParams.VolumeId,
                Ip = creationParams.Ip,
                Port = creationParams.Port
            };
        }

        private void SetListeners(string nqn, IEnumerable<IscsiHaCommunicationChannelsConfig> nodesChannels)
        {
            // Wanted addresses are this node's channels as (ip, port) pairs without duplicates;
            // Single throws unless exactly one subsystem has that NQN.
            var wanted = nodesChannels.Where(p => p.NodeId == _nodeId).SelectMany(p => p.HaCommunicationChannels)
                .Select(p => (p.Ip, p.Port)).Distinct().ToList();
            var current = Rpc("nvmf_get_subsystems", nqn).Children<JObject>().Single()["listen_addresses"]
                .Select(p => ((string)p["traddr"], int.Parse((string)p["trsvcid"]))).ToList();

            // Tuples compare by value, so only differences change anything. With current {A:4420}
            // and wanted {A:4420, B:4420}, nothing is removed and only B:4420 is added. Stale
            // listeners are removed before new ones are added.
            foreach (var (ip, port) in current.Except(wanted))
                Rpc("nvmf_subsystem_remove_listener", nqn, "-t", "tcp", "-a", ip, "-s", port.ToString());
            foreach (var (ip, port) in wanted.Except(current))
                AddListener(nqn, ip, port);
        }

        private void AddListener(string nqn, string ip, int? port)
        {
            // All listeners use TCP, which PrepareEnvironmentAsync creates; a null port sends the
            // call without -s.
            var args = new List<string> { nqn, "-t", "tcp", "-a", ip };
            if (port.HasValue)
                args.AddRange(new[] { "-s", port.Value.ToString() });
            Rpc("nvmf_subsystem_add_listener", args.ToArray());
        }

        /// <summary>
        /// Runs one call of the target's rpc.py and returns its JSON answer (null when it prints
        /// nothing). A failed call throws SpdkClientException with the parsed request and response.
        /// </summary>
        private JToken Rpc(string method, params string[] args)
        {
            // The script path and every argument are quoted, so values with spaces, such as a
            // joined disk list, stay one argument.
            string command = string.Join(" ", new[] { Quote(Path.Combine(_serviceParams.ServicePath, RpcScript)), method }
                .Concat(args.Select(Quote)));
            _logger.Debug("SPDK rpc: " + command);
            CommandResult result = _commandExecutor.Execute(new CommandDescriptor { Command = command });
            // ErrorHandler throws on a failed call, so parsing only sees successful output.
            ScriptResultHandler.ErrorHandler(result);
            return string.IsNullOrWhiteSpace(result.StdOut) ? null : JToken.Parse(result.StdOut);
        }

        private static string Quote(string value)
        {
            // Single-quotes a value for the shell: an embedded quote becomes '\'' so a'b is passed
            // as 'a'\''b', and null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }
    }
}
