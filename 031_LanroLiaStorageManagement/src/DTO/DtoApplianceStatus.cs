namespace LanroLia.Storage.Management.DTO;

/// <summary>
/// Offline is 0, so an unset status reads as Offline.
/// </summary>
public enum DtoApplianceStatus
{
    Offline = 0,

    Online = 1,

    /// <summary>
    ///     Appliance is available, but it has some connectivity problems with some other nodes (e. g. data isn’t being replicated)
    /// </summary>
    LimitedConnectivity = 2
}
