/*
 * Treats two storage alerts as duplicates when both carry the missing-disk text for the first
 * alert's entity name, or both carry the non-compatible-storage text for one entity type and name;
 * null never matches.
 */
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.LocalizationResources;

namespace LanroLia.Storage.Management.Alerts;

public class DtoStorageAlertComparer : IEqualityComparer<DtoStorageAlert>
{
    public int GetHashCode(DtoStorageAlert alert)
    {
        // One hash for every alert, so hash-based lookups always fall through to Equals.
        return "the_same".GetHashCode();
    }

    public bool Equals(DtoStorageAlert? v1, DtoStorageAlert? v2)
    {
        if (ReferenceEquals(v1, null) || ReferenceEquals(v2, null))
            return false;
        var missingStorages = string.Format(Info.VIRTUAL_DISK_MISSING_ALERT, v1.EntityName);
        if (v1.Description == missingStorages && v2.Description == missingStorages)
            return true;

        if (v1.Description == Info.ALERT_NON_COMPATIBLE_STORAGE &&
            v2.Description == Info.ALERT_NON_COMPATIBLE_STORAGE && v1.Entity == v2.Entity && v1.EntityName == v2.EntityName)
            return true;

        return false;
    }
}
