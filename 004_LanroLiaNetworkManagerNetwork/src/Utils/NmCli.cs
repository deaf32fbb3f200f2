/*
 * Wraps the nmcli command line through bash to read and set the host name and to read
 * NetworkManager devices with their connection profiles. GetDevices lists device names and calls
 * GetDevice for each; GetDevice runs one query for device fields and, through GetConnection, a
 * second for the profile, and loopback devices are then dropped. Output lines are read by
 * position, so the field order in each -g list must match the indexes used to read them. Names are
 * single-quoted with embedded quotes escaped before going into a command.
 */
using System;
using System.Collections.Generic;
using System.Net;
using LanroLia.Utils.Linux;
using System.Linq;

namespace LanroLia.NetworkManager.Network.Utils
{
    internal static class Nmcli
    {
        private static readonly char[] AddressSeparator = new[] { '|', ',' };

        public static string GetHostName()
        {
            return BashToShellAdapter.ExecuteBashCommandWithRedirectOutput("nmcli general hostname").Trim();
        }

        public static void SetHostName(string hostName)
        {
            if (string.IsNullOrEmpty(hostName))
                throw new ArgumentException("Host name is null or empty.", nameof(hostName));

            BashToShellAdapter.ExecuteBashCommandWithRedirectOutput($"nmcli general hostname '{EscapeSingleQuotes(hostName)}'");
        }

        public static List<NmcliDevice> GetDevices()
        {
            var deviceNames = BashToShellAdapter.ExecuteBashCommandWithRedirectOutput("nmcli -g 'GENERAL.DEVICE' device show")
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(i => i.Trim())
                .ToArray();

            var devices = new List<NmcliDevice>();

            foreach (var deviceName in deviceNames)
            {
                var device = GetDevice(deviceName);
                // Loopback is filtered only after GetDevice has queried it in full.
                if (!device.IsLoopback)
                {
                    devices.Add(device);
                }
            }

            return devices;
        }
        
        public static NmcliDevice GetDevice(string deviceName)
        {
            // Lines map by position: 0 device, 1 type, 2 connection, 3 MTU, 4 state, 5 product,
            // then IP4 address, gateway and DNS.
            var props = BashToShellAdapter
                .ExecuteBashCommandWithRedirectOutput("nmcli -g " +
                    "'GENERAL.DEVICE," + 
                    "GENERAL.TYPE," +
                    "GENERAL.CONNECTION," +
                    "GENERAL.MTU," +
                    "GENERAL.STATE," +
                    "GENERAL.PRODUCT," +
                    "IP4.ADDRESS," +
                    "IP4.GATEWAY," +
                    "IP4.DNS' " +
                    $"device show '{EscapeSingleQuotes(deviceName)}'")
                .SplitLines();

            var device = new NmcliDevice
            {
                Name = props[0].Trim(),
                Type = props[1].Trim(),
                Connection = GetConnection(props[2]),
                Mtu = ParseMtu(props[3]),
                State = ParseDeviceState(props[4]),
                Description = props[5].Trim(),
            };

            // With any other line count the three arrays stay null, which NmcliDevice's getters
            // treat as empty.
            if (props.Count == 9)
            {
                device.UnicastAddresses = ParseUnicastAddresses(props[6]);
                device.GatewayAddresses = ParseAddresses(props[7]);
                device.DnsAddresses = ParseAddresses(props[8]);
            }

            return device;
        }

        internal static string EscapeSingleQuotes(string value)
        {
            // Closes the quote, adds an escaped quote and reopens it, so it's becomes it'\''s
            // inside a single-quoted bash string; null passes through as null.
            return value?.Replace("'", "'\\''");
        }

        private static NmcliConnection GetConnection(string conName)
        {
            // A device without a connection gets an empty profile with null name and Autoconnect
            // false, which makes SetMtu and SetIPv4Dhcp refuse to act.
            if (string.IsNullOrEmpty(conName))
            {
                return new NmcliConnection();
            }

            // Lines map by position: 0 type, 1 method, 2 addresses, 3 gateway, 4 DNS, 5
            // autoconnect.
            var connection = BashToShellAdapter
                .ExecuteBashCommandWithRedirectOutput("nmcli -g " +
                    "'connection.type," +
                    "ipv4.method," +
                    "ipv4.addresses," +
                    "ipv4.gateway," +
                    "ipv4.dns," +
                    "connection.autoconnect' " +
                    $"connection show '{EscapeSingleQuotes(conName)}'")
                .SplitLines();

            return new NmcliConnection
            {
                Name = conName,
                Type = connection[0],
                Method = ParseConnectionMethod(connection[1]),
                UnicastAddresses = ParseUnicastAddresses(connection[2]),
                GatewayAddresses = ParseAddresses(connection[3]),
                DnsAddresses = ParseAddresses(connection[4]),
                Autoconnect = ParseAutoconnect(connection[5]),
            };
        }

        private static NmcliConnectionMethod ParseConnectionMethod(string conMethod)
        {
            // The parse ignores case, so "manual" maps to Manual; unrecognised text leaves the
            // zero value, Auto.
            Enum.TryParse(conMethod, true, out NmcliConnectionMethod method);
            return method;
        }

        private static UnicastAddressInfo[] ParseUnicastAddresses(string addressStr)
        {
            if (string.IsNullOrEmpty(addressStr))
            {
                return Array.Empty<UnicastAddressInfo>();
            }

            var addresses = addressStr.Split(AddressSeparator, StringSplitOptions.RemoveEmptyEntries);
            var list = new List<UnicastAddressInfo>(4);

            foreach (var address in addresses)
            {
                var addressParts = address.Trim().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (addressParts.Length != 2)
                {
                    throw new InvalidOperationException($"IP address '{address}' is invalid.");
                }

                var network = IPNetwork2.Parse(address);

                list.Add(new UnicastAddressInfo
                {
                    Address = IPAddress.Parse(addressParts[0]),
                    SubnetMask = network.Netmask,
                    PrefixLength = network.Cidr,
                });
            }

            return list.ToArray();
        }

        private static IPAddress[] ParseAddresses(string addresses)
        {
            if (string.IsNullOrEmpty(addresses))
            {
                return Array.Empty<IPAddress>();
            }

            return addresses
                .Split(AddressSeparator, StringSplitOptions.RemoveEmptyEntries)
                .Select(i => IPAddress.Parse(i.Trim()))
                .ToArray();
        }

        private static bool ParseAutoconnect(string autoconnect)
        {
            // Empty counts as enabled; only "no", in any letter case, turns autoconnect off.
            if (string.IsNullOrEmpty(autoconnect)) return true;
            return !autoconnect.Equals("no", StringComparison.InvariantCultureIgnoreCase);
        }

        private static int? ParseMtu(string mtu)
        {
            // Empty output yields null rather than 0; non-numeric text throws.
            if (string.IsNullOrEmpty(mtu)) return default;
            return int.Parse(mtu);
        }

        private static NmcliDeviceState ParseDeviceState(string deviceState)
        {
            // Splitting on whitespace keeps the leading number, so "100 (connected)" gives 100,
            // which maps to Activated.
            var deviceStateInt = int.Parse(deviceState.Split(Array.Empty<char>())[0]);
            // Numbers that are not a defined state, such as 15, fall back to Unknown.
            if (!Enum.IsDefined(typeof(NmcliDeviceState), deviceStateInt))
            {
                return NmcliDeviceState.Unknown;
            }

            return (NmcliDeviceState) deviceStateInt;
        }
    }
}
