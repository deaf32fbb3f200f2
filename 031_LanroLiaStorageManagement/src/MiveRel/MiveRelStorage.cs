/*
 * Keeps the list of storage nodes and reaches each node's storage service through a client made
 * per call by the factory provider. Changes to the node list happen under a lock on _nodes, and
 * readers get a copy of it. UpdateStorageInfo rebuilds the virtual disk, VTL target and monitor
 * snapshots from every node, merging HA devices that share a serial into one disk; node add and
 * remove and several disk changes call it afterwards. Client errors become false results, error
 * results or warnings in some methods and propagate from the rest.
 */
using System.Net;
using System.Threading;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Maper;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Storage.Management.Types;
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Types;
using MiveRel.Service.Client.SYLERIX;
using NLog;
using sylerix;

namespace LanroLia.Storage.Management.MiveRel
{
    /// <summary>
    /// The storage service of the known nodes, reached through the service client. The lists are a
    /// snapshot taken by UpdateStorageInfo, which every change made here runs again.
    /// </summary>
    internal class MiveRelStorage : IMiveRelStorage
    {
        /// <summary>
        /// The id callers use for this host's own node when they do not know its real id; GetNode
        /// resolves it by address.
        /// </summary>
        public const string LocalNodeId = "localhost";
        /// <summary>
        /// One mebibyte in bytes, used to turn MB cache sizes and free RAM into bytes.
        /// </summary>
        private const ulong MiB = 1UL << 20;
        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly IMiverelClientFactoryProvider _clientFactoryProvider;
        /// <summary>
        /// Serves as its own lock and is readonly, so every thread locks the same object.
        /// </summary>
        private readonly List<SwStorageNode> _nodes = new List<SwStorageNode>();
        /// <summary>
        /// This list and the two fields after it are replaced whole by UpdateStorageInfo, never
        /// changed in place, so a reader holds either the old snapshot or the new one.
        /// </summary>
        private List<VirtualDisk> _virtualDisks = new List<VirtualDisk>();
        private List<WCSWVTLTarget> _vtlTargets = new List<WCSWVTLTarget>();
        private StorageMonitorInfo _storageMonitorInfo = new StorageMonitorInfo();

        public MiveRelStorage(IMiverelClientFactoryProvider clientFactoryProvider)
        {
            _clientFactoryProvider = clientFactoryProvider;
        }

        public List<VirtualDisk> VirtualDisks => _virtualDisks;
        public List<WCSWVTLTarget> VTLTargets => _vtlTargets;
        public StorageMonitorInfo StorageMonitorInfo => _storageMonitorInfo;

        public IReadOnlyCollection<SwStorageNode> MiverelStorageNodes
        {
            // Copies the list inside the lock, so callers can enumerate while nodes are added or
            // removed.
            get { lock (_nodes) return _nodes.ToList(); }
        }

        #region Nodes and clients

        /// <summary>
        /// The node with that id; "localhost" is the node at the host's address (or a loopback one).
        /// </summary>
        internal SwStorageNode GetNode(string nodeId, IHostIpAddressProvider hostIpAddressProvider = null)
        {
            lock (_nodes)
            {
                // An exact id match wins. For "localhost" only, the first node is taken whose
                // address equals the host address or is a loopback address; anything else throws
                // node-not-found. Without a provider the host-address test only matches a node
                // whose Ip is null.
                return _nodes.FirstOrDefault(n => n.Id == nodeId)
                    ?? (nodeId == LocalNodeId ? _nodes.FirstOrDefault(n => n.Ip == hostIpAddressProvider?.GetHostIpAddress()
                        || IPAddress.TryParse(n.Ip, out IPAddress ip) && IPAddress.IsLoopback(ip)) : null)
                    ?? throw new InvalidOperationException(Error.ERR_MSG_STORAGE_NODE_NOT_FOUND);
            }
        }

        internal static MiverelStorageNodeParam ToNodeParam(SwStorageNode node)
        {
            return new MiverelStorageNodeParam
            {
                Id = node.Id,
                Name = node.Name,
                Ip = node.Ip,
                Port = node.Port,
                Login = node.Login,
                Password = node.Password,
                Interfaces = node.SyncInterfaces.Select(p => new MiverelInterface { Ip = p.Ip, Type = (SyncInterfaceType)p.Type }).ToList()
            };
        }

        internal T Execute<T>(SwStorageNode node, Func<MiveRelClient, T> action) => Execute(ToNodeParam(node), action);

        /// <summary>
        /// Each call opens a new client and disposes it once the action returns, so no connection
        /// is kept between calls.
        /// </summary>
        internal T Execute<T>(MiverelStorageNodeParam node, Func<MiveRelClient, T> action)
        {
            using MiveRelClient client = _clientFactoryProvider.GetMiverelClientFactory().CreateClient(node);
            return action(client);
        }

        internal T Execute<T>(string nodeId, Func<MiveRelClient, T> action) => Execute(GetNode(nodeId), action);

        /// <summary>
        /// Wraps the action so the generic path can be reused, returning a dummy null.
        /// </summary>
        internal void Execute(string nodeId, Action<MiveRelClient> action) => Execute<object>(nodeId, c => { action(c); return null; });

        /// <summary>
        /// The node and the device of the service that has this id or name.
        /// </summary>
        internal (SwStorageNode Node, swapi.Device Device) FindDevice(string deviceId)
        {
            // Asks the nodes in list order and stops at the first one with a device whose id or
            // name equals deviceId. A client error from any node propagates.
            foreach (SwStorageNode node in MiverelStorageNodes)
            {
                swapi.Device device = Execute(node, c => c.Devices.FirstOrDefault(d => d.id == deviceId || d.name == deviceId));
                if (device != null)
                {
                    return (node, device);
                }
            }

            throw new InvalidOperationException(Error.ERR_MSG_DEVICE_NOT_FOUND);
        }

        public MiverelOperationResult<DtoStorageNode> AddStorageNode(DtoCreationStorageNode nodeConfig, IStorageNodeNameResolver nameResolver,
            ILicenseManagerProvider licenseManagerProvider)
        {
            // An empty id gets a new GUID, so each add without an id makes a distinct node.
            var node = new SwStorageNode(string.IsNullOrEmpty(nodeConfig.Id) ? Guid.NewGuid().ToString() : nodeConfig.Id,
                nodeConfig.Ip, nodeConfig.Port, nodeConfig.Login, nodeConfig.Password,
                nodeConfig.SyncInterfaces?.Select(p => new SyncInterface(p.Type, p.Ip)), nameResolver, nodeConfig.Type)
            {
                Username = nodeConfig.Username
            };

            try
            {
                // The host name call doubles as a reachability check: a client error ends the add
                // before the node is stored.
                node.Name = Execute(node, c => c.HostName);
            }
            catch (MiveRelClientException ex)
            {
                _logger.Error(ex, $"Storage node {node.Ip} is not reachable");
                return new MiverelOperationResult<DtoStorageNode>(false, null, EStatus.kStatusError, ex.Message);
            }

            if (licenseManagerProvider != null)
            {
                // The licence is read from the provider passed in, through a new LicenseService;
                // without a provider the node keeps its default licence.
                node.License = new LicenseService(licenseManagerProvider).GetNodeLicense();
            }

            lock (_nodes)
            {
                // An entry with the same address and port is replaced whatever its id, so adding a
                // node again does not duplicate it.
                _nodes.RemoveAll(p => p.Ip == node.Ip && p.Port == node.Port);
                _nodes.Add(node);
            }

            UpdateStorageInfo(CancellationToken.None);
            return new MiverelOperationResult<DtoStorageNode>(true, StorageNodeMapper.ConvertToDto(node));
        }

        public bool RemoveStorageNode(string nodeId)
        {
            bool removed;
            lock (_nodes)
            {
                // Removes every entry with that id and reports whether there was any; the
                // snapshots are refreshed either way.
                removed = _nodes.RemoveAll(p => p.Id == nodeId) > 0;
            }

            UpdateStorageInfo(CancellationToken.None);
            return removed;
        }

        public MiverelOperationResult<SwStorageNode> EditStorageNode(string nodeId, DtoStorageNodeUpdateConfig updateConfig)
        {
            // Throws node-not-found for an unknown id. The id, user name and licence carry over,
            // and no name resolver is passed.
            SwStorageNode old = GetNode(nodeId);
            var node = new SwStorageNode(old.Id, updateConfig.Ip, updateConfig.Port, updateConfig.Login, updateConfig.Password,
                updateConfig.SyncInterfaces?.Select(p => new SyncInterface(p.Type, p.Ip)), null, updateConfig.Type)
            {
                Username = old.Username,
                License = old.License
            };

            try
            {
                // A node that fails the host name check is not stored; the old node comes back
                // with the error.
                node.Name = Execute(node, c => c.HostName);
            }
            catch (MiveRelClientException ex)
            {
                return new MiverelOperationResult<SwStorageNode>(false, old, EStatus.kStatusError, ex.Message);
            }

            lock (_nodes)
            {
                // The entry is replaced in place and keeps its position. Unlike add and remove, no
                // snapshot refresh follows.
                _nodes[_nodes.IndexOf(old)] = node;
            }

            return new MiverelOperationResult<SwStorageNode>(true, node);
        }

        public IEnumerable<DtoActiveSyncInterface> GetStorageNodeInterfaces(string nodeId)
        {
            // Each interface the service reports becomes one entry, with its port written as a
            // string.
            return Execute(nodeId, c => c.NetInterfaces)
                .Select(p => new DtoActiveSyncInterface { IpAddress = p.ip, Port = p.port.ToString(), SubnetMask = p.mask }).ToList();
        }

        public string SetStoragePoolPath(string nodeId, string path)
        {
            return Execute(nodeId, c =>
            {
                // Returns the value read back from the service after setting it.
                c.StoragePool = path;
                return c.StoragePool;
            });
        }

        #endregion

        #region Licence

        public LicenseFileInfo ValidateLicense(string nodeId, string filePath)
        {
            try
            {
                // Only whether the check throws a client error matters, and the service's message
                // becomes the reason; other exceptions propagate.
                Execute(nodeId, c => c.CheckLicense(filePath));
                return new LicenseFileInfo { Valid = true };
            }
            catch (MiveRelClientException ex)
            {
                return new LicenseFileInfo { Valid = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// TryExecute logs client errors and returns false, while an unknown node still throws.
        /// </summary>
        public bool SetLicense(string nodeId, string filePath) => TryExecute(nodeId, c => c.SetLicense(filePath));

        public bool RemoveLicense(string nodeId) => TryExecute(nodeId, c => c.RemoveLicense());

        #endregion

        #region Virtual disks

        public WCDevice CreateVirtualVolume(string nodeId, HAVirtualDiskCreationParams createParams, IHostIpAddressProvider hostIpAddressProvider)
        {
            SwStorageNode node = GetNode(nodeId, hostIpAddressProvider);
            // A block size of exactly 4096 gives 4K sectors, and any other value, including 0,
            // gives 512. CacheSizeMb 128 becomes 128 × 1048576 = 134217728 bytes.
            swapi.ImgDevice device = Execute(node, c => c.CreateSimpleVirtualDisk(createParams.Name, createParams.Name,
                (ulong)createParams.SizeBytes, createParams.Location,
                createParams.BlockSize == 4096 ? swapi.SectorSize.Size4096 : swapi.SectorSize.Size512,
                ToCacheMode(createParams.CacheMode), (ulong)createParams.CacheSizeMb * MiB));
            UpdateStorageInfo(CancellationToken.None);
            // The result is built from the device the service returned, not from the refreshed
            // snapshot.
            return ToWCDevice(node, device);
        }

        public MiverelOperationResult RemoveStorage(string nodeId, SWDevice device, bool removeData)
        {
            try
            {
                // Only client errors become a failed result; an unknown node throws from GetNode,
                // and the refresh runs only on success.
                Execute(nodeId, c => c.RemoveDevice(device.Name, removeData));
            }
            catch (MiveRelClientException ex)
            {
                return new MiverelOperationResult(false, EStatus.kStatusError, ex.Message);
            }

            UpdateStorageInfo(CancellationToken.None);
            return new MiverelOperationResult(true);
        }

        public bool ChangeDiskSize(string diskId, long newDiskSize)
        {
            (SwStorageNode node, swapi.Device device) = FindDevice(diskId);
            // The resize runs on the node that holds the disk, found by id or name; the snapshot
            // is refreshed whether or not it worked.
            bool changed = TryExecute(node.Id, c => c.ResizeDevice(device.name, (ulong)newDiskSize));
            UpdateStorageInfo(CancellationToken.None);
            return changed;
        }

        /// <summary>
        /// Throws when the caches of the disks ask a node for more memory than it has free.
        /// </summary>
        public void CheckRAMForCache(List<VirtualDisk> virtualDisks)
        {
            // Appliances are grouped by node, so each node is asked once and the cache sizes of
            // its disks are summed.
            foreach (IGrouping<string, VirtualDiskAppliance> appliances in virtualDisks.SelectMany(d => d.Appliances).GroupBy(a => a.ApplianceId))
            {
                (ulong requested, ulong availableMb) = Execute(appliances.Key, c =>
                {
                    swapi.Device[] devices = c.Devices;
                    // Each appliance is matched to a device by id or volume name. HA and image
                    // devices add their cacheSize, while any other device or a missing match adds
                    // 0.
                    ulong cache = appliances.Select(a => devices.FirstOrDefault(d => d.id == a.VirtualDiskId || d.name == a.VolumeName))
                        .Aggregate(0UL, (sum, d) => sum + (d is swapi.HaDevice ha ? ha.cacheSize : (d as swapi.ImgDevice)?.cacheSize ?? 0));
                    return (cache, c.SystemInfo.ramAvailMB);
                });
                // The sum is taken as bytes, and the free RAM reported in MB is scaled by MiB, so
                // 2048 MB free allows up to 2147483648 bytes. The error carries the node and both
                // byte counts.
                if (requested > availableMb * MiB)
                {
                    throw new InvalidOperationException(string.Format(Error.ERR_MSG_STORAGE_NODE_NOT_ENOUGH_RAM_FOR_CACHE,
                        appliances.Key, availableMb * MiB, requested));
                }
            }
        }

        /// <summary>
        /// Each appliance of the disk gets, towards every partner node that a config names, the
        /// channels of that config in place of the ones it had.
        /// </summary>
        public void ChangeHaCommunicationChannels(VirtualDisk virtualDisk, IEnumerable<IscsiHaCommunicationChannelsConfig> channelsConfigs)
        {
            foreach (VirtualDiskAppliance appliance in virtualDisk.Appliances)
            {
                // Each appliance's node is changed through its own client.
                Execute(appliance.ApplianceId, c =>
                {
                    swapi.HaPartner[] partners = c.GetHaPartners(appliance.VolumeName);
                    // Configs for the appliance's own node are skipped; only channels towards
                    // partner nodes change.
                    foreach (IscsiHaCommunicationChannelsConfig config in channelsConfigs.Where(p => p.NodeId != appliance.ApplianceId))
                    {
                        // The partner is found through the iSCSI target of the disk's appliance on
                        // the config's node; if no partner has that target, the next line throws.
                        string partnerTarget = virtualDisk.Appliances.FirstOrDefault(p => p.ApplianceId == config.NodeId)?.IscsiLun;
                        swapi.HaPartner partner = partners.FirstOrDefault(p => p.target == partnerTarget)
                            ?? throw new InvalidOperationException(Error.ERR_MSG_PARTNER_TARGET_NOT_FOUND);
                        // Every existing sync and heartbeat channel is removed before the config's
                        // channels are added, so only the config's channels remain. The partner's
                        // priority is kept.
                        foreach (swapi.HaChannelInfo channel in partner.syncChannels)
                            c.RemoveHaPartnerChannel(appliance.VolumeName, partnerTarget, ToInterface(channel, SyncInterfaceType.FullSync));
                        foreach (swapi.HaChannelInfo channel in partner.hbChannels)
                            c.RemoveHaPartnerChannel(appliance.VolumeName, partnerTarget, ToInterface(channel, SyncInterfaceType.Heartbeat));
                        foreach (HaCommunicationChannel channel in config.HaCommunicationChannels)
                            c.AddHaPartnerChannel(appliance.VolumeName, partnerTarget, new MiverelInterface
                            {
                                Ip = channel.Ip,
                                Port = channel.Port,
                                Type = channel.Type == HaChannelType.Sync ? SyncInterfaceType.FullSync : SyncInterfaceType.Heartbeat
                            }, partner.priority);
                    }
                });
            }
        }

        /// <summary>
        /// The initiator's rule on the disk's target is replaced by one with the new action.
        /// </summary>
        public void ChangeAccessRights(ChangeAccessRightsParams changeAccessRightsParams)
        {
            Execute(changeAccessRightsParams.NodeId, c =>
            {
                // The disk is looked up by id or name on the given node only; its target name is
                // what the ACL rules refer to.
                string target = c.Devices.FirstOrDefault(d => d.id == changeAccessRightsParams.VirtualDiskId || d.name == changeAccessRightsParams.VirtualDiskId)?.targetName
                    ?? throw new InvalidOperationException(Error.ERR_MSG_DEVICE_NOT_FOUND);
                // Every rule naming both this target and this initiator is removed, so several old
                // rules collapse into the single rule added below.
                foreach (swapi.AclRuleIscsi rule in c.IscsiAclRules.Where(r => r.targets.Contains(target) && r.sources.Contains(changeAccessRightsParams.InitiatorId)))
                {
                    c.RemoveIscsiAclRule(rule.id);
                }

                // The rule is named target:initiator. Only AllowAll maps to Allow; every other
                // action maps to Deny.
                c.AddIscsiAclRule($"{target}:{changeAccessRightsParams.InitiatorId}", changeAccessRightsParams.InitiatorId, target,
                    changeAccessRightsParams.Action == AccessRightsAction.AllowAll ? swapi.AclAction.Allow : swapi.AclAction.Deny);
            });
        }

        /// <summary>
        /// Each node listed (the disk's own node when none is) gets the new journal mode, with its
        /// journal in the folder (Path) of the volume named for it.
        /// </summary>
        public void ChangeHaSyncStrategy(DtoStorageChangeSyncStrategyParams changeParams)
        {
            // With no nodes listed, the request's own NodeId is used with a null journal path.
            DtoNodeSyncJournal[] nodes = changeParams.Nodes?.Length > 0 ? changeParams.Nodes
                : new[] { new DtoNodeSyncJournal { NodeId = changeParams.NodeId } };
            foreach (DtoNodeSyncJournal node in nodes)
            {
                // NewType is cast straight to the service's journal mode, so the two enums must
                // share values.
                Execute(node.NodeId, c => c.ChangeSyncJournal(changeParams.DiskId, (SyncJournalMode)changeParams.NewType, node.Path));
            }

            UpdateStorageInfo(CancellationToken.None);
        }

        /// <summary>
        /// Image devices of the node whose file lies in the datastore and that no target holds.
        /// </summary>
        public IEnumerable<VirtualDisk> LoadExistingDetachedVirtualDisk(string datastoreId)
        {
            // A device is taken when it has no target name and its file path begins with the
            // datastore id. A client error on any node propagates and no list is returned.
            return MiverelStorageNodes.SelectMany(node => Execute(node, c => c.Devices)
                .OfType<swapi.ImgDevice>()
                .Where(d => string.IsNullOrEmpty(d.targetName) && d.file != null && d.file.StartsWith(datastoreId))
                .Select(d => ToVirtualDisk(node, d))).ToList();
        }

        #endregion

        public void UpdateStorageInfo(CancellationToken cancellationToken)
        {
            var virtualDisks = new List<VirtualDisk>();
            var vtlTargets = new List<WCSWVTLTarget>();
            // Taken from the first node that answers; later nodes do not change it.
            StorageMonitorInfo monitorInfo = null;
            foreach (SwStorageNode node in MiverelStorageNodes)
            {
                // Checked before each node is asked. A cancelled refresh throws and keeps the old
                // snapshots, because they are only swapped at the end.
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    Execute(node, c =>
                    {
                        swapi.Device[] devices = c.Devices;
                        // Image devices that back an HA device on the same node are left out, so
                        // each HA disk appears once and not also as its image.
                        var haStorages = devices.OfType<swapi.HaDevice>().Select(d => d.storage).ToList();
                        foreach (swapi.Device device in devices.Where(d => d is swapi.HaDevice || d is swapi.ImgDevice && !haStorages.Contains(d.name)))
                        {
                            string serial = (device as swapi.HaDevice)?.haSerialId;
                            // HA devices with the same serial on different nodes become one disk
                            // with one appliance per node. If nodes A and B both hold serial S, A
                            // creates the disk and B is appended. Devices without a serial, such
                            // as plain image devices, always start a new disk.
                            VirtualDisk disk = string.IsNullOrEmpty(serial) ? null
                                : virtualDisks.FirstOrDefault(v => v.Appliances.Any(a => a.SerialId == serial));
                            if (disk == null)
                                virtualDisks.Add(ToVirtualDisk(node, device));
                            else
                                disk.Appliances.Add(ToAppliance(node, device));
                        }

                        vtlTargets.AddRange(devices.OfType<swapi.VtlDevice>().Select(d => ToVtlTarget(node, d)));
                        if (monitorInfo == null)
                        {
                            swapi.SystemInfo info = c.SystemInfo;
                            monitorInfo = new StorageMonitorInfo { CpuCount = info.cpuCount, RamTotalBytes = info.ramTotal, RamAvailableMb = info.ramAvailMB };
                        }

                        // The count is returned only to fit the generic Execute.
                        return devices.Length;
                    });
                }
                catch (MiveRelClientException ex)
                {
                    // A node that does not answer is skipped with a warning, so its disks are
                    // missing from the new snapshot rather than kept from the old one.
                    _logger.Warn($"Storage service of node {node.Ip} did not answer: {ex.Message}");
                }
            }

            // The new lists replace the old ones only after every node has been asked.
            _virtualDisks = virtualDisks;
            _vtlTargets = vtlTargets;
            // When no node answered, an empty monitor info is stored rather than null.
            _storageMonitorInfo = monitorInfo ?? new StorageMonitorInfo();
        }

        #region Mapping

        /// <summary>
        /// Only client errors are caught; an unknown node id still throws from GetNode.
        /// </summary>
        private bool TryExecute(string nodeId, Action<MiveRelClient> action)
        {
            try
            {
                Execute(nodeId, action);
                return true;
            }
            catch (MiveRelClientException ex)
            {
                _logger.Error($"Storage service of node {nodeId}: {ex.Message} {ex.Description}");
                return false;
            }
        }

        /// <summary>
        /// WB and WT map to write-back and write-through; any other mode maps to no cache.
        /// </summary>
        private static swapi.CacheMode ToCacheMode(Storage.VirtualVolume.CacheMode mode) => mode switch
        {
            Storage.VirtualVolume.CacheMode.WB => swapi.CacheMode.WriteBack,
            Storage.VirtualVolume.CacheMode.WT => swapi.CacheMode.WriteThrough,
            _ => swapi.CacheMode.None
        };

        private static MiverelInterface ToInterface(swapi.HaChannelInfo channel, SyncInterfaceType type) => new MiverelInterface
        {
            Ip = $"{channel.ip.b1}.{channel.ip.b2}.{channel.ip.b3}.{channel.ip.b4}",
            Port = channel.port,
            Type = type
        };

        /// <summary>
        /// The size comes in two 32-bit halves: sizeHigh 1 and sizeLow 0 give 4294967296 bytes.
        /// Devices other than HA and image report 0.
        /// </summary>
        internal static ulong SizeOf(swapi.Device device) => device switch
        {
            swapi.HaDevice ha => ((ulong)ha.sizeHigh << 32) | ha.sizeLow,
            swapi.ImgDevice img => ((ulong)img.sizeHigh << 32) | img.sizeLow,
            _ => 0
        };

        internal static WCDevice ToWCDevice(SwStorageNode node, swapi.Device device) => new WCDevice
        {
            NodeId = node.Id,
            Id = device.id,
            Name = device.name,
            TargetName = device.targetName,
            SerialId = (device as swapi.HaDevice)?.haSerialId ?? device.serialId,
            SizeBytes = SizeOf(device)
        };

        /// <summary>
        /// The serial is the HA serial for HA devices and the device's own serial otherwise;
        /// UpdateStorageInfo merges appliances by this value.
        /// </summary>
        private static VirtualDiskAppliance ToAppliance(SwStorageNode node, swapi.Device device) => new VirtualDiskAppliance
        {
            ApplianceId = node.Id,
            VirtualDiskId = device.id,
            IscsiLun = device.targetName,
            VolumeName = device.name,
            SerialId = (device as swapi.HaDevice)?.haSerialId ?? device.serialId,
            SizeBytes = SizeOf(device)
        };

        /// <summary>
        /// A disk starts with the appliance of one node; UpdateStorageInfo appends the partners it
        /// finds on other nodes.
        /// </summary>
        private static VirtualDisk ToVirtualDisk(SwStorageNode node, swapi.Device device) => new VirtualDisk
        {
            VolumeName = device.name,
            Appliances = new List<VirtualDiskAppliance> { ToAppliance(node, device) }
        };

        /// <summary>
        /// Library tapes take their location from the tape's location, and shelf tapes take it from
        /// their path. A shelf tape counts as write-protected when its state has the
        /// READONLY_PROTECTED bit.
        /// </summary>
        private static WCSWVTLTarget ToVtlTarget(SwStorageNode node, swapi.VtlDevice device) => new WCSWVTLTarget
        {
            NodeId = node.Id,
            Id = device.id,
            Name = device.name,
            TargetName = device.targetName,
            TapesPath = device.tapespath,
            SlotsStorage = device.slotsstorage,
            SlotsAvailable = device.slotsavailable,
            DriveType = device.driveType,
            Tapes = device.tapesinfo.Select(t => new WCSWVTLTape
            {
                Barcode = t.barcode, Location = t.location, Type = t.type, Size = t.size, Used = t.used, WriteProtected = t.writeProtected
            }).ToList(),
            OfflineShelf = device.offlineshelf.Select(t => new WCSWVTLTape
            {
                Barcode = t.barcode, Location = t.path, Type = t.type, Size = t.size, Used = t.used,
                WriteProtected = ((swapi.OfflineShelfState)t.state & swapi.OfflineShelfState.READONLY_PROTECTED) != 0
            }).ToList()
        };

        #endregion
    }
}
