/*
 * Runs ethtool for one device and turns its text report into an EthtoolDevice. GetDevice splits
 * the output into "name: value" pairs and folds lines without a colon into the preceding value.
 * The helpers then read the port, duplex mode and both link-mode lists from that dictionary.
 */
using LanroLia.Utils.Linux;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.NetworkManager.Network.Utils
{
    /// <summary>
    /// Shell pseudo-adapter for ethtool package.
    /// </summary>
    internal static class Ethtool
    {
        /// <summary>
        /// These keys must match the text before the colon exactly, because the dictionary uses its
        /// default case-sensitive comparer.
        /// </summary>
        private static readonly string PortKey = "Port";
        private static readonly string DuplexModeKey = "Duplex";
        private static readonly string SupportedLinkModesKey = "Supported link modes";
        private static readonly string AdvertisedLinkModesKey = "Advertised link modes";

        /// <summary>
        /// Gets Ethernet device settings.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        public static EthtoolDevice GetDevice(string deviceName)
        {
            var capabilitiesRaw = BashToShellAdapter.ExecuteBashCommandWithRedirectOutput("ethtool " + deviceName);
            var lines = capabilitiesRaw.SplitLines();
            var props = new Dictionary<string, string>();

            string lastPropName = null;
            foreach (var line in lines)
            {
                // Only the first colon splits the line, so a value that contains colons stays
                // whole.
                var indexOfSplitter = line.IndexOf(':');
                if (indexOfSplitter >= 0)
                {
                    var propName = line.Substring(0, indexOfSplitter).Trim();
                    var propValue = line.Substring(indexOfSplitter + 1).Trim();
                    lastPropName = propName;

                    // Add throws ArgumentException if the same name appears twice in the output.
                    props.Add(propName, propValue);
                }
                else if (lastPropName != null)
                {
                    // A line without a colon is appended to the previous value on a new line,
                    // which keeps multi-line lists together. Such lines are dropped if they come
                    // before the first named line.
                    props[lastPropName] += Environment.NewLine + line.Trim();
                }
            }

            var result = new EthtoolDevice
            {
                Port = GetPort(props),
                DuplexMode = GetDuplexMode(props),
                SupportedLinkModes = GetLinkModes(props, SupportedLinkModesKey),
                AdvertisedLinkModes = GetLinkModes(props, AdvertisedLinkModesKey),
            };

            return result;
        }

        private static NetworkAdapterPort GetPort(Dictionary<string, string> props)
        {
            props.TryGetValue(PortKey, out var portStr);

            // A port string that is neither an enum name nor "Twisted Pair" keeps the value
            // TryParse writes on failure, which is the enum's default.
            if (!Enum.TryParse(portStr, true, out NetworkAdapterPort port) &&
                portStr?.Equals("Twisted Pair", System.StringComparison.OrdinalIgnoreCase) == true)
            {
                port = NetworkAdapterPort.TwistedPair;
            }

            return port;
        }

        private static NetworkAdapterDuplexMode GetDuplexMode(Dictionary<string, string> props)
        {
            props.TryGetValue(DuplexModeKey, out var duplexModeStr);

            // An absent or unknown duplex string also yields the enum's default, without any
            // warning.
            Enum.TryParse(duplexModeStr, true, out NetworkAdapterDuplexMode duplexMode);

            return duplexMode;
        }

        private static string[] GetLinkModes(Dictionary<string, string> props, string modesKey)
        {
            // A missing key gives an empty array rather than null.
            if (!props.TryGetValue(modesKey, out var modesStr))
            {
                return new string[0];
            }

            var result = new List<string>(modesStr.Length * 2);
            // Only lines containing '/' are kept and split on whitespace, so "10baseT/Half
            // 10baseT/Full" gives two entries and "Not reported" gives none.
            foreach (var line in modesStr.SplitLines().Where(i => i.Contains('/')))
            {
                foreach (var mode in line.Split().Where(i => !string.IsNullOrWhiteSpace(i)))
                {
                    result.Add(mode.Trim());
                }
            }

            return result.ToArray();
        }
    }
}
