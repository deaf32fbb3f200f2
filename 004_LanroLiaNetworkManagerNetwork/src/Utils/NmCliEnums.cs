using System;

namespace LanroLia.NetworkManager.Network.Utils
{
    /// <summary>
    /// The values are sequential state codes, not bit flags, so they must be compared for equality
    /// and never combined.
    /// </summary>
    [Flags]
    internal enum NmcliDeviceState : int
    {
        /// <summary>The device's state is unknown.</summary>
        Unknown = 0,

        /// <summary>The device is recognized, but not managed by NetworkManager.</summary>
        Unmanaged = 10,

        /// <summary>The device is managed by NetworkManager, but is not available for use. Reasons may include the wireless switched off, missing firmware, no ethernet carrier, missing supporting packages, etc.</summary>
        Unavailable = 20,

        /// <summary>The device can be activated, but is currently idle and not connected to a network.</summary>
        Disconnected = 30,

        /// <summary>The device is preparing the connection to the network. This may include operations like changing the MAC address, setting physical link properties, and anything else required to connect to the requested network.</summary>
        Prepare = 40,

        /// <summary>The device is connecting to the requested network. This may include operations like associating with the Wi-Fi AP, dialing the modem, connecting to the remote Bluetooth device, etc.</summary>
        Config = 50,

        /// <summary>The device requires more information to continue connecting to the requested network. This includes secrets like WiFi passphrases, login passwords, PIN codes, etc.</summary>
        NeedAuth = 60,

        /// <summary>The device is requesting IPv4 and/or IPv6 addresses and routing information from the network.</summary>
        IPConfig = 70,

        /// <summary>The device is checking whether further action is required for the requested network connection. This may include checking whether only local network access is available, whether a captive portal is blocking access to the Internet, etc.</summary>
        IPCheck = 80,

        /// <summary>The device is waiting for a secondary connection (like a VPN) which must be activated before the device can be activated.</summary>
        Secondaries = 90,

        /// <summary>The device has a network connection, either local or global.</summary>
        Activated = 100,

        /// <summary>A disconnection from the current network connection was requested, and the device is cleaning up resources used for that connection. The network connection may still be valid.</summary>
        Deactivating = 110,

        /// <summary>The device failed to connect to the requested network and is cleaning up the connection request.</summary>
        Failed = 120
    }

    /// <summary>
    /// Parsed case-insensitively from the ipv4.method value. Auto is the default, and unknown
    /// values also end up as Auto.
    /// </summary>
    internal enum NmcliConnectionMethod
    {
        Auto,
        Manual,
        Disabled,
    }
}
