namespace LanroLia.Storage.Management.DTO;

/// <summary>
/// SYNC is 0 and is the default. UNKNOWN is last, so an unset value is never UNKNOWN.
/// </summary>
[Serializable]
public enum DtoSyncInterfaceType
{
    /// <summary> Synchronization service.</summary>
    SYNC,

    /// <summary> Heartbeat.</summary>
    HEARTBEAT,

    /// <summary> Data network.</summary>
    ISCSI,

    UNKNOWN
}
