/*
 * Changes a NetworkManager device through nmcli commands run in bash: connecting or disconnecting
 * it, and editing its profile's autoconnect, MTU and IPv4 settings. Each method acts on the
 * NmcliDevice snapshot it receives, so State and Connection reflect the moment it was read. The
 * modify commands edit the stored profile, and Reload runs connection up to activate it with those
 * edits.
 */
using System;
using System.Net;
using System.Text;
using LanroLia.Utils.Linux;

namespace LanroLia.NetworkManager.Network.Utils
{
    internal static class NmcliDeviceExtensions
    {
        public static void SetState(this NmcliDevice device, bool enable)
        {
            // Connecting is skipped for Prepare, Config, IPConfig, IPCheck, Secondaries and
            // Activated; NeedAuth, Failed and every other state still issue connect.
            if (enable)
            {
                switch (device.State)
                {
                    case NmcliDeviceState.Prepare:
                    case NmcliDeviceState.Config:
                    case NmcliDeviceState.IPConfig:
                    case NmcliDeviceState.IPCheck:
                    case NmcliDeviceState.Secondaries:
                    case NmcliDeviceState.Activated:
                        // Valid state. Already enabled. Nothing to do.
                        return;
                }
            }
            else
            {
                // Disconnecting is skipped only for Disconnected and Deactivating; Unavailable or
                // Unmanaged still issue disconnect.
                switch (device.State)
                {
                    case NmcliDeviceState.Disconnected:
                    case NmcliDeviceState.Deactivating:
                        // Valid state. Already disabled. Nothing to do.
                        return;
                }
            }

            var enableDisabe = enable ? "connect" : "disconnect";
            BashToShellAdapter.ExecuteBashCommand($"nmcli device {enableDisabe} '{Nmcli.EscapeSingleQuotes(device.Name)}'");
        }

        public static void SetAutoconnect(this NmcliDevice device, bool autoconnect)
        {
            var autoconnectYesNo = autoconnect ? "yes" : "no";
            BashToShellAdapter.ExecuteBashCommand(
                $"nmcli connection modify '{Nmcli.EscapeSingleQuotes(device.Connection.Name)}' connection.autoconnect {autoconnectYesNo}");
        }

        public static void SetMtu(this NmcliDevice device, int mtu)
        {
            // Requires Activated state, so MTU cannot be changed on a disconnected device.
            EnsureDeviceEnabled(device);

            if (mtu < 0)
                throw new ArgumentOutOfRangeException(nameof(mtu), mtu, "MTU value cannot be less than zero.");

            if (string.IsNullOrEmpty(device.Connection.Name))
            {
                throw new InvalidOperationException($"Underlying adapter connection not found. Network adapter may be disabled.");
            }

            if (string.IsNullOrEmpty(device.Connection.Type))
            {
                throw new InvalidOperationException($"Cannot determine adapter connection type. Network adapter may be disabled.");
            }

            // Zero is sent as auto, leaving the MTU to NetworkManager, while 1500 is sent as 1500.
            var mtuStr = mtu == 0 ? "auto" : mtu.ToString();

            // The property prefix is the connection type, e.g. 802-3-ethernet.mtu for a wired
            // profile.
            BashToShellAdapter.ExecuteBashCommand(
                $"nmcli connection modify '{Nmcli.EscapeSingleQuotes(device.Connection.Name)}' {device.Connection.Type}.mtu {mtuStr}");
        }

        public static void SetIPv4Dhcp(this NmcliDevice device, IPv4AdapterSettings ipv4Settings)
        {
            EnsureDeviceEnabled(device);
            
            if (string.IsNullOrEmpty(device.Connection.Name))
            {
                throw new InvalidOperationException($"Underlying adapter connection not found. Network adapter may be disabled.");
            }

            var sb = new StringBuilder();
            sb.Append($"nmcli connection modify '{Nmcli.EscapeSingleQuotes(device.Connection.Name)}' ");

            // IsDhcpEnabled must have a value; .Value throws InvalidOperationException when it is
            // null.
            if (ipv4Settings.IsDhcpEnabled!.Value)
            {
                // DHCP mode resets the stored static address, gateway and DNS by setting them to
                // empty quotes.
                sb.Append("ipv4.method auto ");
                sb.Append("ipv4.address '' ");
                sb.Append("ipv4.gateway '' ");
                sb.Append("ipv4.dns ''");
            }
            else
            {
                if (ipv4Settings.IpAddress == null || ipv4Settings.SubnetMask == null)
                {
                    throw new ArgumentException($"All IPv4 settings must be set.", nameof(ipv4Settings));
                }

                // At most two DNS servers are accepted; null means none.
                if (ipv4Settings.DnsServers?.Length > 2)
                {
                    throw new ArgumentOutOfRangeException(nameof(ipv4Settings.DnsServers),
                        ipv4Settings.DnsServers.Length,
                        "Number of DNS servers cannot be more than 2.");
                }

                var ipNetwork = IPNetwork2.Parse(ipv4Settings.IpAddress, ipv4Settings.SubnetMask);
                var dns = string.Join(",", ipv4Settings.DnsServers ?? Array.Empty<System.Net.IPAddress>());

                sb.Append("ipv4.method manual ");
                sb.Append($"ipv4.address '{ipv4Settings.IpAddress}/{ipNetwork.Cidr}' ");
                // A null Gateway is written as '' here.
                sb.Append($"ipv4.gateway '{ipv4Settings.Gateway}' ");
                sb.Append($"ipv4.dns '{dns}'");
            }

            BashToShellAdapter.ExecuteBashCommand(sb.ToString());
        }

        public static void Reload(this NmcliDevice device)
        {
            // Activates the connection profile, applying edits made by the modify commands.
            BashToShellAdapter.ExecuteBashCommand($"nmcli connection up '{Nmcli.EscapeSingleQuotes(device.Connection.Name)}'");
        }

        private static void EnsureDeviceEnabled(NmcliDevice device)
        {
            if (!device.IsEnabled)
            {
                throw new InvalidOperationException("Network adapter is disabled.");
            }
        }
    }
}
