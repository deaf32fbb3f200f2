namespace LanroLia.Storage.Management.DTO;

/// <summary>
/// Its members and order differ from Availability, so values cannot be cast between the two enums.
/// </summary>
public enum AvailabilityType { Simple, NotAvailable, LimitedAvailability, HighlyAvailable, Down, Unknown}

/// <summary>
/// Represents the current state of a virtual disk device.
/// </summary>
public enum DeviceState
{
    /// <summary>
    /// The disk device state is unknown (default).
    /// </summary>
    Unknown = -1,

    /// <summary>
    /// The disk device is active and operational.
    /// </summary>
    Active,

    /// <summary>
    /// The disk device is not active (on node that is not owner of device).
    /// </summary>
    NonActive,

    /// <summary>
    /// The disk device is not licensed for use (Unlicensed version).
    /// </summary>
    NotLicensed,

    /// <summary>
    /// The disk device is deactivated or temporarily disabled.
    /// </summary>
    Disabled,

    /// <summary>
    /// The disk device is in the process of closing or is closed.
    /// </summary>
    Closing
}


/// <summary>
/// Values are explicit, so they stay stable if members are reordered.
/// </summary>
public enum DiskState 
{
    NORMAL = 0,
    NOT_AVAILABLE = 1
}

/// <summary>
/// The pending states and UNKNOWN start a separate range at 128, apart from the basic states 0 to
/// 4.
/// </summary>
public enum DiskStatus
{
    /// <summary> Inherited </summary>
    INHERITED = 0, 
    /// <summary> Initializing </summary>
    INITIALIZING = 1, 
    /// <summary> Online </summary>
    ONLINE = 2, 
    /// <summary> Offline </summary>
    OFFLINE = 3,
    /// <summary> Failed </summary>
    FAILED = 4, 
    /// <summary> Pending </summary>
    PENDING = 128, 
    /// <summary> Online pending </summary>
    ONLINEPENDING = 129, 
    /// <summary> Offline pending </summary>
    OFFLINEPENDING = 130, 
    /// <summary> Unknown </summary>
    UNKNOWN = 131
}
