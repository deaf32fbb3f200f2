namespace LanroLia.Storage.Management.Types;

/// <summary>
/// Тип интерфейса.
/// </summary>
public enum InterfaceType
{
    /// <summary>
    /// Синхронизация.
    /// </summary>
    SYNC = 0,

    /// <summary>
    /// Heartbeat
    /// </summary>
    HEARTBEAT = 1,

    /// <summary>
    /// ISCSI
    /// </summary>
    ISCSI = 2,

    /// <summary>
    /// Тип не определен
    /// </summary>
    UNKNOWN = 3
}
