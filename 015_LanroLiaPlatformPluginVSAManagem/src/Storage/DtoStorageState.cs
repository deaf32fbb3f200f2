/*
 * Storage states in groups marked by comments, numbered implicitly from Online at zero to the
 * shared Missing at ten.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoStorageState
{
    // Base
    Online = 0,
    Offline,

    // DiskGroup
    Resync,
    Reshape,
    Recovery,
    Check,
    Degraded,
    Broken,

    // PoolState
    Failed,
    Suspended,

    // Shared
    Missing
}
