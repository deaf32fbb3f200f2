using System.Collections.Concurrent;
using System.Net.Sockets;
using LanroLia.Common.Logger;

#region connect marks
namespace LanroLia.NetworkManager.Network.Types
{
    internal static class CableStateValues
    {
        /// <summary>
        /// Cable state strings are upper case, matching the operstate constants below.
        /// </summary>
        public const string UnpluggedState = "UNPLUGGED";
        public const string PluggedState = "PLUGGED";
        public const string UnknownState = "UNKNOWN";
    }
}

namespace LanroLia.NetworkManager.Network.Utils
{
    internal enum NmcliConnectionMethod
    {
        /// <summary>
        /// Zero default, so an unset or unparsed method reads as Unknown.
        /// </summary>
        Unknown = 0,
        Auto = 1,
        Manual = 2,
    }
    /// <summary>
    /// Values step by ten and must stay as given, since they are compared against numeric device
    /// states reported by nmcli.
    /// </summary>
    internal enum NmcliDeviceState
    {
        Unknown = 0,
        Unmanaged = 10,
        Unavailable = 20,
        Disconnected = 30,
        Prepare = 40,
        Config = 50,
        NeedAuth = 60,
        IPConfig = 70,
        IPCheck = 80,
        Secondaries = 90,
        /// <summary>
        /// Only Activated means the device is fully up; states between Prepare and Secondaries are
        /// still connecting.
        /// </summary>
        Activated = 100,
        Deactivating = 110,
        Failed = 120
    }
}

namespace LanroLia.NetworkManager.Network.Types
{
    internal static class OperstateValues
    {
        public const string UpState = "UP";
        public const string DownState = "DOWN";
        public const string UnknownState = "UNKNOWN";
    }
}
#endregion
