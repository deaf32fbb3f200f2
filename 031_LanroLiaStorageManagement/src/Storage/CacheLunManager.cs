/*
 * Keeps the virtual volume records as one JSON list stored in a single container under a fixed
 * key. Every write goes through Change, which, under one lock, loads the whole list, applies an
 * edit and saves the whole list back. Reads load it without the lock. A creation is wrapped by
 * AddRecordAsync: the record is saved first, marked Created with its NodeId when the action
 * returns, and removed if the action throws. Most methods match records by Name and Target;
 * RemoveVolumeTaskAsync and EditVirtualDiskTaskAsync match by Name and NodeId.
 */
using System.Linq.Expressions;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using LanroLia.Utils.Serialization;
using PersistVolume = PluginPersist.Entities.DtoVirtualVolume;

namespace LanroLia.Storage.Management.Storage
{
    /// <summary>
    /// Keeps the virtual volume records of this node (one JSON list in the persist storage): a volume is recorded
    /// when its creation starts or is registered, marked created when it ends well and dropped when it fails or
    /// the volume is removed.
    /// </summary>
    internal class CacheLunManager : ICacheLunManager
    {
        /// <summary>
        /// The fixed key of the container holding the whole list; Load and Change both use it, so
        /// there is exactly one stored list.
        /// </summary>
        private const string UID = "6b0f6d8e-3f4a-4c55-9a3e-2c7d1f0b8a41";
        private readonly IPersistStorage _persistStorage;
        private readonly IApplianceProvider _applianceProvider;
        /// <summary>
        /// Serializes Change's load-edit-save so two concurrent edits in this instance cannot
        /// overwrite each other's result.
        /// </summary>
        private readonly object _syncObj = new object();

        public CacheLunManager(IPersistStorage persistStorage, IApplianceProvider applianceProvider)
        {
            _persistStorage = persistStorage;
            _applianceProvider = applianceProvider;
        }

        /// <summary>
        /// Loads a fresh list on each call and compiles the filter every time; a null filter
        /// returns every record.
        /// </summary>
        public Task<List<PersistVolume>> GetPersistVolumesAsync(Expression<Func<PersistVolume, bool>> whereFilter = null)
        {
            List<PersistVolume> volumes = Load();
            return Task.FromResult(whereFilter == null ? volumes : volumes.Where(whereFilter.Compile()).ToList());
        }

        /// <summary>
        /// Returns the Task&lt;T&gt; from AddRecordAsync as a plain Task, so this overload gives
        /// callers no volume.
        /// </summary>
        public Task AddAsync<T>(string volumeName, string volumeTarget, List<VirtualVolumePartnerInfo> partners, CacheLunType type, Func<Task<T>> action)
            where T : StorageVirtualVolume => AddRecordAsync(volumeName, volumeTarget, partners, type, action);

        public Task<T> AddAsync<T>(string volumeName, string volumeTarget, CacheLunType type, Func<Task<T>> action) where T : StorageVirtualVolume =>
            AddRecordAsync(volumeName, volumeTarget, new List<VirtualVolumePartnerInfo>(), type, action);

        /// <summary>
        /// The action runs before the record changes. If it throws, the record stays and the
        /// exception propagates. On success, every record with that name and target is removed,
        /// duplicates included.
        /// </summary>
        public async Task<T> RemoveAsync<T>(string volumeName, string volumeTarget, Func<Task<T>> action)
        {
            T result = await action();
            Change(volumes => volumes.RemoveAll(v => v.Name == volumeName && v.Target == volumeTarget));
            return result;
        }

        /// <summary>
        /// A failed task removes the matching records; a successful one sets Created on each match.
        /// With no match the unchanged list is still saved.
        /// </summary>
        public Task CompleteIscsiHaCreationTaskAsync(CompleteIscsiTaskInfo taskInfo, ICommandContext context)
        {
            Change(volumes =>
            {
                if (!taskInfo.IsSuccess)
                    volumes.RemoveAll(v => v.Name == taskInfo.VolumeName && v.Target == taskInfo.VolumeTarget);
                else
                    volumes.Where(v => v.Name == taskInfo.VolumeName && v.Target == taskInfo.VolumeTarget).ToList().ForEach(v => v.Created = true);
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Add does not look for an existing record, so registering the same name and target twice
        /// stores two records, and Complete then acts on both.
        /// </summary>
        public Task RegisterIscsiHaCreationTaskAsync(RegisterIscsiTaskInfo taskInfo, ICommandContext context)
        {
            Change(volumes => volumes.Add(new PersistVolume
                { Name = taskInfo.Name, Target = taskInfo.Target, NodeId = taskInfo.NodeId, Type = CacheLunType.MiveRelHa, Partners = taskInfo.Partners }));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Matches on name and node, not target, so records of that name on that node are removed
        /// whatever their target.
        /// </summary>
        public Task RemoveVolumeTaskAsync(StorageVirtualVolume volume, ICommandContext context)
        {
            Change(volumes => volumes.RemoveAll(v => v.Name == volume.VolumeName && v.NodeId == volume.NodeId));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The record of an edited disk follows the nodes the disk now has.
        /// </summary>
        public Task EditVirtualDiskTaskAsync(StorageVirtualVolume volume, ICommandContext context)
        {
            // Keeps only partners whose NodeId is among the volume's appliances. For example,
            // partners A, B and C with appliances A and C leave A and C. A null appliance list
            // keeps every partner, while an empty list removes them all.
            Change(volumes => volumes.Where(v => v.Name == volume.VolumeName && v.NodeId == volume.NodeId).ToList().ForEach(v =>
                v.Partners = v.Partners.Where(p => volume.Appliances == null || volume.Appliances.Any(a => a.ApplianceId == p.NodeId)).ToList()));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns null for a node id that the appliance provider does not know.
        /// </summary>
        public string GetNodeIp(string nodeId) => _applianceProvider.StorageAppliances.TryGetValue(nodeId, out var appliance) ? appliance.Ip : null;

        private async Task<T> AddRecordAsync<T>(string volumeName, string volumeTarget, List<VirtualVolumePartnerInfo> partners, CacheLunType type, Func<Task<T>> action)
        {
            // The record is saved before the action runs, so it is already stored, not yet
            // Created, while the creation is in progress.
            Change(volumes => volumes.Add(new PersistVolume { Name = volumeName, Target = volumeTarget, Type = type, Partners = partners }));
            try
            {
                T volume = await action();
                Change(volumes => volumes.Where(v => v.Name == volumeName && v.Target == volumeTarget).ToList().ForEach(v =>
                {
                    v.Created = true;
                    // The NodeId comes from the returned volume, and a null volume leaves it null.
                    v.NodeId = (volume as StorageVirtualVolume)?.NodeId;
                }));
                return volume;
            }
            catch
            {
                // Any exception removes the records that were added; throw; then rethrows it with
                // its original stack.
                Change(volumes => volumes.RemoveAll(v => v.Name == volumeName && v.Target == volumeTarget));
                throw;
            }
        }

        private List<PersistVolume> Load()
        {
            string data = _persistStorage.LoadObject<DtoVSADataContainer>(UID)?.Data;
            // A missing container or empty data both give an empty list, so the first Change
            // starts from nothing.
            return string.IsNullOrEmpty(data) ? new List<PersistVolume>() : JsonSerializationHelper.FromJsonNew<List<PersistVolume>>(data);
        }

        private void Change(Action<List<PersistVolume>> change)
        {
            // The lock covers the load as well as the save, because loading outside it could let a
            // concurrent save be lost.
            lock (_syncObj)
            {
                List<PersistVolume> volumes = Load();
                change(volumes);
                _persistStorage.SaveObject(new DtoVSADataContainer(UID, JsonSerializationHelper.ToJsonNew(volumes)));
            }
        }
    }
}
