namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;

/// <summary>
/// Network validation types.
/// </summary>
public enum DtoConnectionValidationType
{
    /// <summary>
    /// Validate card if all configurations pass the test (Default 
    /// option), except <see cref="IpDuplicate"/> and <see cref="Bandwidth"/>.
    /// </summary>
    ValidateAll = 0,
    /// <summary>
    /// Validate card if at least one configuration passes (Card 
    /// status availability is Green), except <see cref="IpDuplicate"/>
    /// and <see cref="Bandwidth"/>.
    /// </summary>
    ValidateAny = 0x01,

    /// <summary>
    /// Validate by finding configuration with same IP.
    /// </summary>
    IpDuplicate = 0x02,
    /// <summary>
    /// Validate by doing ping test.
    /// </summary>
    Ping = 0x04,
    /// <summary>
    /// Validate by comparing MTUs. All connections need to have the same MTU.
    /// </summary>
    Mtu = 0x08,
    /// <summary>
    /// Validate by comparing bandwidth. All the connections that are in HA need to have the same bandwidth 
    /// configured. Otherwise, the network would appear as unstable.
    /// </summary>
    Bandwidth = 0x10,
        
    /// <summary>
    /// Validate if all of the availability checks succeed.
    /// </summary>
    AllAvailable = IpDuplicate|Ping|Mtu|Bandwidth,
    /// <summary>
    /// Validate if any of the availability checks succeed.
    /// </summary>
    AnyAvailable = ValidateAny|AllAvailable,

    /// <summary>
    /// Same as <see cref="AllAvailable"/> without <see cref="Bandwidth"/>.
    /// </summary>
    IgnoreBandwidth = AllAvailable - Bandwidth,

    /// <summary>
    /// Same as <see cref="AnyAvailable"/> without <see cref="IpDuplicate"/>.
    /// </summary>
    AnyAvailableAndIgnoreDuplicates = AnyAvailable - IpDuplicate,
        
    /// <summary>
    /// Same as <see cref="IgnoreBandwidth"/> without <see cref="IpDuplicate"/>.
    /// </summary>
    IgnoreDuplicatesAndBandwidth = IgnoreBandwidth - IpDuplicate,
}
