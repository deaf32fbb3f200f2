using System.Threading;
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Types;
using sylerix;

namespace MiveRel.Service.Client.SYLERIX
{
    /// <summary>
    /// One connection to a node's storage service: virtual disks (image devices behind iSCSI
    /// targets), HA devices and their partners, iSCSI access rules, VTL libraries and tapes, and the
    /// node's info and licence. Every failure the service reports comes out as
    /// MiveRelClientException.
    /// </summary>
    public class MiveRelClient : IDisposable
    {
        private readonly Server _server;

        internal MiveRelClient(MiverelStorageNodeParam node, Server server)
        {
            Node = node;
            _server = server;
        }

        public MiverelStorageNodeParam Node { get; }

        internal static T Call<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (ServiceException ex)
            {
                throw new MiveRelClientException(ex.Message, ex.desc, ex);
            }
        }

        private static void Call(Action call) => Call(() => { call(); return true; });

        public void Dispose() => Call(_server.Dispose);

        #region Node

        public string HostName => Call(() => _server.HostName);

        public swapi.ServiceInfoBanner VersionInfo => Call(() => _server.VersionInfo);

        public swapi.SystemInfo SystemInfo => Call(() => _server.SystemInfo);

        public swapi.NetInterface[] NetInterfaces => Call(() => _server.NetInterfaces);

        /// <summary>
        /// The folder where the service puts new devices that are given no location.
        /// </summary>
        public string StoragePool
        {
            get => Call(() => _server.StoragePool);
            set => Call(() => _server.StoragePool = value);
        }

        #endregion

        #region Licence

        public swapi.LicenseInfo License => Call(() => _server.License);

        /// <summary>
        /// The features the installed licence allows; none when no valid licence is installed.
        /// </summary>
        public LicenseFeature LicenseFeatures
        {
            get
            {
                var license = License;
                if (!license.valid)
                    return LicenseFeature.None;
                var features = LicenseFeature.None;
                if (license.webHaAllowed) features |= LicenseFeature.Ha;
                if (license.webVtlAllowed) features |= LicenseFeature.Vtl;
                if (license.webSpdkNvmf) features |= LicenseFeature.SpdkNvmf;
                if (license.webSwVsan) features |= LicenseFeature.SwVsan;
                if (license.webFilesharesAllowed) features |= LicenseFeature.FileShares;
                if (license.webVcenterpluginAllowed) features |= LicenseFeature.VcenterPlugin;
                if (license.webBackuprepoAllowed) features |= LicenseFeature.BackupRepo;
                return features;
            }
        }

        public void CheckLicense(string filePath) => Call(() => _server.CheckLicense(filePath));

        public void SetLicense(string filePath) => Call(() => _server.SetLicense(filePath));

        public void RemoveLicense() => Call(_server.RemoveLicense);

        #endregion

        #region Devices and targets

        public swapi.Device[] Devices => Call(() => _server.Devices);

        public swapi.Target[] Targets => Call(() => _server.Targets);

        private swapi.Device GetDevice(string name) => Devices.FirstOrDefault(d => d.name == name || d.id == name);

        private string CreateTarget(string alias) => Call(() => _server.CreateTarget(alias)).name;

        /// <summary>
        /// Makes a target with the alias and runs the step that puts the device on it; when the service refuses
        /// either, the target and the device already made are removed again, so a refused create leaves nothing.
        /// </summary>
        private T OnNewTarget<T>(string deviceName, string targetAlias, Func<string, T> step)
        {
            string target = null;
            try
            {
                target = CreateTarget(targetAlias);
                return Call(() => step(target));
            }
            catch (MiveRelClientException)
            {
                if (target != null)
                    Call(() => _server.RemoveTarget(target));
                Call(() => _server.RemoveDevice(deviceName, true));
                throw;
            }
        }

        /// <summary>
        /// Creates an image file device in location (the storage pool when null), a target with
        /// the given alias, and attaches the device to it.
        /// </summary>
        public swapi.ImgDevice CreateSimpleVirtualDisk(string name, string targetAlias, ulong sizeBytes, string location,
            swapi.SectorSize sectorSize = swapi.SectorSize.Size512, swapi.CacheMode cacheMode = swapi.CacheMode.None,
            ulong cacheSizeBytes = 0)
        {
            var device = Call(() => _server.CreateImageFileDevice(sizeBytes, name, location, sectorSize, cacheMode, cacheSizeBytes));
            OnNewTarget(device.name, targetAlias, target => { _server.AttachDevice(target, device.name); return target; });
            return (swapi.ImgDevice)GetDevice(device.name);
        }

        public void ResizeDevice(string name, ulong newSizeBytes) => Call(() => _server.ResizeDevice(name, newSizeBytes));

        /// <summary>
        /// Removes the device, the targets it leaves empty and, for an HA device, the image device
        /// under it.
        /// </summary>
        public void RemoveDevice(string name, bool removeData)
        {
            var device = GetDevice(name)
                ?? throw new MiveRelClientException($"Device '{name}' not found", "The service lists no such device.", null);
            var targets = Targets.Where(t => t.devices.Contains(device.name)).ToList();
            foreach (var target in targets)
                Call(() => _server.DetachDevice(target.name, device.name));
            Call(() => _server.RemoveDevice(device.name, removeData));
            if (device is swapi.HaDevice && !string.IsNullOrEmpty(device.storage))
                Call(() => _server.RemoveDevice(device.storage, removeData));
            foreach (var target in targets.Where(t => t.devices.Length == 1))
                Call(() => _server.RemoveTarget(target.name));
        }

        #endregion

        #region HA

        private static string Channels(IEnumerable<MiverelInterface> interfaces) =>
            string.Join(";", (interfaces ?? Enumerable.Empty<MiverelInterface>())
                .Select(i => $"{i.Ip}:{i.Port}:{(i.Type == SyncInterfaceType.FullSync ? "sync" : "hb")}"));

        private static swapi.HaSettingsSyncJournal Journal(SyncJournalMode mode, string path) => new swapi.HaSettingsSyncJournal
        {
            typeJournal = mode == SyncJournalMode.Ram ? swapi.TypeSyncJournal.Ram : swapi.TypeSyncJournal.File,
            typeStrategy = mode switch
            {
                SyncJournalMode.DiskFailure => swapi.TypeSyncStrategy.Failure,
                SyncJournalMode.DiskContinuous => swapi.TypeSyncStrategy.Continous,
                _ => swapi.TypeSyncStrategy.None
            },
            pathDir = mode == SyncJournalMode.Ram ? null : path
        };

        /// <summary>
        /// The partner's side: how to reach it, where its copy lives, and the channels from it back
        /// to this node's target.
        /// </summary>
        private swapi.HaPartnerParams PartnerParams(MiverelStorageNodeParam partner, string localTarget) => new swapi.HaPartnerParams
        {
            addr = partner.Port > 0 ? $"{partner.Ip}:{partner.Port}" : partner.Ip,
            user = partner.Login,
            password = partner.Password,
            name = partner.Name,
            storage = partner.StorageName,
            location = partner.StorageLocation,
            target = partner.TargetName,
            type = (swapi.HaNodeType)(partner.NodeType & ~MiverelHaNodeType.ChildHANode),
            channels = new[] { new swapi.ChannelsHaPartner { iqn = localTarget, channels = Channels(Node.Interfaces) } },
            pathDirSyncJournal = partner.SyncJournalPath
        };

        private static swapi.ChannelsHaPartner ChannelsTo(MiverelStorageNodeParam partner) =>
            new swapi.ChannelsHaPartner { iqn = partner.TargetName, channels = Channels(partner.Interfaces) };

        /// <summary>
        /// Creates the image device that holds the data, a target with the given alias and the HA
        /// device over both, with the given partners (none for a one-node HA device).
        /// </summary>
        public swapi.HaDevice CreateHaVirtualDisk(string name, string targetAlias, ulong sizeBytes, string location,
            MiverelFailoverType failover, SyncJournalMode journalMode, string journalPath,
            IReadOnlyCollection<MiverelStorageNodeParam> partners, swapi.SectorSize sectorSize = swapi.SectorSize.Size512)
        {
            var storage = Call(() => _server.CreateImageFileDevice(sizeBytes, null, location, sectorSize));
            var device = OnNewTarget(storage.name, targetAlias, target => _server.CreateHaDevice(storage.name, name, target,
                (swapi.HaNodeType)(Node.NodeType & ~MiverelHaNodeType.ChildHANode), (swapi.HaFailoverType)failover,
                partners.Select(ChannelsTo).ToArray(), Journal(journalMode, journalPath),
                partners.Select(p => PartnerParams(p, target)).ToArray(),
                partners.Count > 0 ? swapi.HaSyncType.Full : swapi.HaSyncType.Unknown));
            return (swapi.HaDevice)GetDevice(device.name);
        }

        public swapi.HaPartner AddHaPartner(string device, MiverelStorageNodeParam partner, SyncJournalMode journalMode, string journalPath)
        {
            var localTarget = GetDevice(device)?.targetName;
            return Call(() => _server.AddHaPartner(device, new[] { ChannelsTo(partner) }, Journal(journalMode, journalPath),
                PartnerParams(partner, localTarget)));
        }

        public void RemoveHaPartners(string device, string[] partnerTargets, bool removeData) =>
            Call(() => _server.RemoveHaPartners(device, partnerTargets, removeData));

        public swapi.HaPartner[] GetHaPartners(string device) => Call(() => _server.GetHaPartners(device));

        private static swapi.HaChannelType ChannelType(MiverelInterface channel) =>
            channel.Type == SyncInterfaceType.FullSync ? swapi.HaChannelType.Sync : swapi.HaChannelType.Heartbeat;

        public void AddHaPartnerChannel(string device, string partnerTarget, MiverelInterface channel, ulong priority) =>
            Call(() => _server.AddHaPartnerChannel(device, partnerTarget, channel.Ip, (ushort)channel.Port, ChannelType(channel), priority));

        public void RemoveHaPartnerChannel(string device, string partnerTarget, MiverelInterface channel) =>
            Call(() => _server.RemoveHaPartnerChannel(device, partnerTarget, channel.Ip, (ushort)channel.Port, ChannelType(channel)));

        public void SyncHaDevice(string device, swapi.HaSyncType type, string sourceTarget) =>
            Call(() => _server.SyncHaDevice(device, type, sourceTarget));

        public void MarkSynchronized(string device) => Call(() => _server.MarkSynchronized(device));

        /// <summary>
        /// Share of the traffic given to synchronization, in percent.
        /// </summary>
        public void SetSyncPriority(string device, uint syncSharePercent) =>
            Call(() => _server.SetSyncPriority(device, syncSharePercent));

        /// <summary>
        /// Switches maintenance mode and waits until the service reports the switch done.
        /// </summary>
        public void SwitchMaintenanceMode(string device, bool on, bool force)
        {
            ulong id = 0;
            Call(() => _server.SwitchMaintenanceMode(device, on, force, out id));
            while (!Call(() => { _server.IsCompletedSwitchMaintenanceMode(device, id, out var done); return done; }))
                Thread.Sleep(200);
        }

        public void ChangeSyncJournal(string device, SyncJournalMode journalMode, string journalPath)
        {
            var journal = Journal(journalMode, journalPath);
            var paths = journal.pathDir == null ? new string[0] : new[] { journal.pathDir };
            Call(() => _server.ModifySettingsSyncJournal(device, journal.typeJournal, journal.typeStrategy, paths, (uint)paths.Length));
        }

        #endregion

        #region iSCSI access rights

        public swapi.AclRuleIscsi[] IscsiAclRules => Call(() => _server.ACLRecordsIscsi);

        public void AddIscsiAclRule(string name, string initiator, string target, swapi.AclAction action) =>
            Call(() => _server.AddAclRecord(name, new[] { initiator }, new string[0], swapi.AclScope.Iscsi, action, -1, new[] { target }));

        public void RemoveIscsiAclRule(string id) => Call(() => _server.RemoveAclRecord(id, swapi.AclScope.Iscsi));

        #endregion

        #region VTL

        public string[] VtlPatterns => Call(() => _server.ListVtlPatterns()).patterns;

        /// <summary>
        /// Creates a VTL library from a pattern in location (the storage pool when null), a target
        /// with the given alias, and attaches the library to it.
        /// </summary>
        public swapi.VtlDevice CreateVtlDevice(string pattern, string name, string targetAlias, string location, bool fillSlots = false)
        {
            var device = Call(() => _server.CreateVtlDevice(pattern, name, location, fillSlots));
            OnNewTarget(device.name, targetAlias, target => { _server.AttachDevice(target, device.name); return target; });
            return (swapi.VtlDevice)GetDevice(device.name);
        }

        /// <summary>
        /// Adds count tapes to the library's free slots (to the shelf when none is free); the
        /// barcode is used for a single tape, the service numbers the others.
        /// </summary>
        public void CreateVtlTapes(string device, swapi.TapeType type, string barcode, int count, ulong sizeMb) =>
            Call(() => _server.CreateVtlTape(device, type, count == 1 ? barcode : null, null, count, sizeMb));

        public void WriteProtectVtlTape(string device, string barcode, bool protect) =>
            Call(() => _server.WriteProtectVtlTape(device, barcode, protect));

        /// <summary>
        /// Moves a tape out of its slot to the offline shelf.
        /// </summary>
        public void MoveVtlTapeToShelf(string device, string barcode) => Call(() => _server.RemoveVtlTape(device, barcode));

        /// <summary>
        /// Moves a tape from the shelf into a slot (the first free one when slot is -1).
        /// </summary>
        public void MoveVtlTapeToSlot(string device, string barcode, int slot) => Call(() => _server.InsertVtlTape(device, barcode, slot));

        public void DeleteVtlTape(string device, string barcode) => Call(() => _server.DeleteVtlTape(device, barcode));

        public swapi.SlotsInfoItem[] ListVtlSlots(string device) => Call(() => _server.ListVtlSlots(device)).slots;

        #endregion
    }
}
