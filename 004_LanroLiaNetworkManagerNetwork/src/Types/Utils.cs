/*
 * Uppercase string constants naming a network link's cable state and its operational state.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;

#region connect marks
namespace LanroLia.NetworkManager.Network.Types
{
    internal static class CableStateValues
    {
        public const string UnpluggedState = "UNPLUGGED";
        public const string PluggedState = "PLUGGED";
        public const string UnknownState = "UNKNOWN";
    }
}

namespace LanroLia.NetworkManager.Network.Types
{
    internal static class OperstateValues
    {
        public const string UpState = "UP";
        public const string DownState = "DOWN";
        /// <summary>
        /// This is the same text as CableStateValues.UnknownState, so the string alone does not
        /// tell the two kinds apart.
        /// </summary>
        public const string UnknownState = "UNKNOWN";
    }
}
#endregion
