/*
 * Tracks alerts for virtual volumes in the Missing state in a concurrent dictionary keyed by alert
 * text. GenerateMissingLunAlert adds alerts for newly missing volumes, then prunes every stored
 * alert against the same volume list. RemoveAlertByLunName drops alerts by volume name, and
 * GetAlerts exposes what remains. Stored alerts survive between calls until they are pruned or
 * removed.
 */
using System.Collections.Concurrent;
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.Log;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Storage;

namespace LanroLia.Storage.Management.Alerts;

public class MissingAlertsProvider : IMissingAlert, IAlertsProvider
{
    private class MissingAlert
    {
        public required StorageVirtualVolume VirtualVolume { get; set; }

        public required DtoStorageAlert Alert { get; set; }

        /// <summary>
        /// Yields null unless the volume is Missing; the alert copies the volume's name and node
        /// details.
        /// </summary>
        public static MissingAlert? CreateAlert(StorageVirtualVolume virtualVolume)
        {
            if (virtualVolume.State != StateType.Missing)
                return null;

            var missingLunAlert = string.Format(Info.VIRTUAL_DISK_MISSING_ALERT, virtualVolume.VolumeName);
            return new MissingAlert
            {
                Alert = new DtoStorageAlert
                {
                    Description = missingLunAlert,
                    Entity = DtoAlertType.LUN,
                    EntityName = virtualVolume.VolumeName,
                    NodeId = virtualVolume.NodeId,
                    NodeName = virtualVolume.NodeName
                },
                VirtualVolume = virtualVolume
            };
        }

        /// <summary>
        /// The text depends only on the volume name, so missing volumes that share a name map to
        /// one key and only the first one is kept.
        /// </summary>
        public string GetKey()
        {
            return Alert.Description;
        }
    }

    private class ApplianceComparer : IEqualityComparer<VirtualDiskAppliance>
    {
        /// <summary>
        /// Only IscsiLun decides equality; SequenceEqual in the pruning step never calls
        /// GetHashCode.
        /// </summary>
        public bool Equals(VirtualDiskAppliance? x, VirtualDiskAppliance? y)
        {
            return x?.IscsiLun == y?.IscsiLun;
        }

        public int GetHashCode(VirtualDiskAppliance obj)
        {
            return HashCode.Combine(obj.IscsiLun, obj.VolumeName);
        }
    }

    private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

    private readonly ConcurrentDictionary<string, MissingAlert>
        _missingAlerts = new ConcurrentDictionary<string, MissingAlert>();

    public void GenerateMissingLunAlert(List<StorageVirtualVolume> virtualVolumes)
    {
        var missingVirtualVolumes = virtualVolumes.Where(x => x.State == StateType.Missing);
        foreach (var itemVirtualVolume in missingVirtualVolumes)
        {
            var missingAlert = MissingAlert.CreateAlert(itemVirtualVolume);
            // An existing entry keeps its original volume snapshot, and later reports under the
            // same key are ignored.
            if (missingAlert != null && !_missingAlerts.ContainsKey(missingAlert.GetKey()))
                _missingAlerts.TryAdd(missingAlert.GetKey(), missingAlert);
        }

        // Runs even when nothing is missing: an empty list matches no stored alert, so every alert
        // is removed.
        RefreshMissingAlerts(virtualVolumes);
    }

    private void RefreshMissingAlerts(List<StorageVirtualVolume> virtualVolumes)
    {
        // Removing entries while enumerating is allowed because ConcurrentDictionary enumerators
        // tolerate concurrent changes.
        foreach (var missingLunAlert in _missingAlerts)
        {
            var targetVolume = missingLunAlert.Value.VirtualVolume;
            // A null appliance list on the stored volume is compared as an empty list.
            var targetAppliances = targetVolume.Appliances ?? new List<VirtualDiskAppliance>();
            var matchingVolumes = virtualVolumes.Where(v =>
                v.VolumeName == targetVolume.VolumeName &&
                (v.IscsiLun == targetVolume.IscsiLun ||
                 v.SerialId == targetVolume.SerialId ||
                 v.Appliances != null && v.Appliances.SequenceEqual(targetAppliances, new ApplianceComparer())));

            var isMissingNotRecreatedAlertVolume = matchingVolumes.Any();
            var isMissedAlert = matchingVolumes.Any(x => x.State != StateType.Missing);

            // An alert is kept only while some volume still matches and every match is Missing;
            // one Missing match plus one match in another state removes it, and so does no match
            // at all.
            if (!isMissingNotRecreatedAlertVolume || isMissedAlert)
                _missingAlerts.TryRemove(missingLunAlert);
        }
    }

    /// <summary>
    /// Only the volume name is compared; any exception is logged and never rethrown.
    /// </summary>
    public void RemoveAlertByLunName(StorageVirtualVolume volume)
    {
        var volumeName = volume.VolumeName;
        try
        {
            _logger.Info("Starting alert removal for LUN: " + volumeName);
            foreach (var alert in _missingAlerts)
            {
                if (alert.Value.VirtualVolume.VolumeName == volumeName)
                {
                    if (_missingAlerts.TryRemove(alert.Key, out var removedAlert))
                        _logger.Info("Alert with key " + volumeName + " successfully removed.");
                    else
                        _logger.Warn("Failed to remove alert with key " + volumeName + ".");
                }
            }

            _logger.Info("Completed alert removal for LUN: " + volumeName);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error occurred while removing alerts for LUN: " + volumeName);
        }
    }

    public Task<IEnumerable<DtoStorageAlert>> GetAlerts(ICommandContext context)
    {
        // Select is deferred, so callers that enumerate later see the dictionary's contents at
        // that moment.
        return Task.FromResult(_missingAlerts?.Select(x => x.Value.Alert) ?? Array.Empty<DtoStorageAlert>());
    }
}
