/*
 * Reads and rewrites the network and host-name configuration of an Ubuntu machine through /etc
 * files and shell commands. The constructor blocks until a usable IPv4 address appears, detects
 * the interface name, then fills ApplianceSettings from live adapter data and /etc/hostname.
 * Update writes /etc/network/interfaces, applies and stores the host name, restarts networking and
 * re-reads ApplianceSettings, in that order. Values headed for files or shell commands are checked
 * first: addresses must parse as IP addresses with no whitespace or control characters, and host
 * names may hold only letters, digits, dots and hyphens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NLog;
using LanroLia.Common.Appliance;
using LanroLia.Common.Log;
using LanroLia.NetworkManager.Network;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Security.Principal;
using LanroLia.Utils;
using System.Threading;
using LanroLia.Common.Security;
using LanroLia.Utils.Linux;

namespace LanroLia.Core.Appliance.Network
{
    /// <summary>
    /// Concrete Implementation of INetworkConfiguration
    /// </summary>
    internal class NetworkConfigurationLinUbuntu16 : INetworkConfiguration
    {
        private static ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private const string IP_ZERO_CONFIG = "169.254.";
        /// <summary>
        /// Seconds to sleep between address checks in WaitForValidIpAddress.
        /// </summary>
        private const uint TIME_OUT_BEFORE_NEXT_IP_CHECK = 30;

        protected const string _interfacesFileName = @"\interfaces";
        protected const string _hostNameFileName = @"\hostname";
        protected const string _hostsFileName = @"\hosts";

        /// <summary>
        /// Current network interface name
        /// </summary>
        protected static string _interfaceName = "eth0";

        /// <summary>
        /// Default host name
        /// </summary>
        protected const string _defaultHostName = "LanroLia";

        /// <summary>
        /// Blocks until WaitForValidIpAddress returns, so constructing this class can stall
        /// indefinitely on a machine that never gets a usable address.
        /// </summary>
        public NetworkConfigurationLinUbuntu16()
        {            
            WaitForValidIpAddress(TIME_OUT_BEFORE_NEXT_IP_CHECK, IP_ZERO_CONFIG);                                    


            // Takes the first line of `ifconfig -a` output that contains HWaddr and keeps its
            // first field; the trailing newline from the shell output is stripped, so "eth0\n"
            // becomes "eth0". The field is static, so every instance sees the value set by the
            // latest constructor.
            _interfaceName = BashHelper.ExecuteBashCommandWithRedirectOutput("sudo ifconfig -a | grep -m 1 HWaddr | awk '{print $1}'")
                                .Replace("\n", string.Empty);

            UpdateNetworkSettings();
        }

        /// <summary>
        /// Set by the constructor and again at the end of each Update, so it reflects the state
        /// read after the last change.
        /// </summary>
        public NetworkSettings ApplianceSettings { get; private set; }


        /// <summary>
        /// Get/Update applinace network settings
        /// </summary>
        private void UpdateNetworkSettings()
        {
            _logger.Trace("Get appliance network settings...");

            ApplianceSettings = GetApplianceNetworkSettings();
        }
      
        /// <summary>
        /// Get/Update current applinace network settings
        /// </summary>
        /// <returns>Network Settings</returns>
        private NetworkSettings GetApplianceNetworkSettings()
        {
            string hostName = string.Empty;
            IEnumerable<IPInterfaceProperties> ipInterfaces = NetHelper.GetIpInterfaces();
            // One entry per non-loopback IPv4 address across all interfaces, in enumeration order.
            List<NetworkSettings>? allNetworksProperties = GetNetworksProperties(ipInterfaces);

            NetworkSettings? resultSettings = null;

            if (allNetworksProperties != null)
            {
                resultSettings = allNetworksProperties.Find(x => (!x.IpAddress.Equals("172.0.0.1") && x.IpAddress.StartsWith("192."))
                                                                 || x.IpAddress.StartsWith("172."));
            }

            string? ipAddress = resultSettings?.IpAddress;
            string? subnetMask = resultSettings?.SubnetMask;

            string? defaultGateway = resultSettings?.DefaultGateway;
            IEnumerable<string>? dnsServers = resultSettings?.DNSServers;

            // The host name comes from the file as read, with no trimming, rather than from the
            // placeholder name GetNetworksProperties puts on each entry.
            hostName = File.ReadAllText("/etc/hostname");

            _logger.Trace($"HostName: {hostName}");
     

            // Only one of address or mask has to be present to take the detailed form; when no
            // entry matched, both are null and the two-argument constructor is used with true.
            if (!string.IsNullOrEmpty(ipAddress) || !string.IsNullOrEmpty(subnetMask))
            {
                return new NetworkSettings(hostName,
                                           ipAddress,
                                           subnetMask,
                                           defaultGateway,
                                           dnsServers,
                                           false);
            }

            return new NetworkSettings(hostName, true);            
        }

        /// <summary>
        /// Rewrite network settings
        /// </summary>
        /// <param name="networkSettings">New network settings</param>
        public void Update(NetworkSettings networkSettings)
        {
            // The interfaces file is written first; if it throws, the exception leaves Update and
            // none of the later steps run.
            _logger.Trace($"Write network setting to file...");
            WriteNetworkSettingsToFile(networkSettings);
            _logger.Trace($"Apply New HostName...");
            ApplyNewHostName(networkSettings.HostName);
            _logger.Trace($"Edit Hosts Files...");
            EditHostsFiles(networkSettings.HostName);
            _logger.Trace($"Apply Network Settings...");
            ApplyNetworkSettings(networkSettings);

            // Re-reads settings after the restart so ApplianceSettings shows what the machine now
            // reports, including the host name just written to /etc/hostname.
            UpdateNetworkSettings();
        }

        public IEnumerable<NetworkAdapterInfo> GetAvailableNetworkAdapters()
        {
            throw new NotImplementedException();
        }

        public bool ChangeNetworkAdapter(string adapterId)
        {
            throw new NotImplementedException();
        }

        public void SetHostName(string hostName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes manual network setings to the file
        /// </summary>
        /// <param name="networkSettings">settings to apply</param>
        private void WriteNetworkSettingsToFile(NetworkSettings networkSettings)
        {
            if (networkSettings is null)
                throw new ArgumentNullException("NetworkSettings is null");

            string interfacesFilePath = "/etc/network/interfaces";

            try
            {
                _logger.Info("Start rewrite file /etc/network/interfaces");

                // Invalid static values throw before the file is opened, so the existing file is
                // kept rather than truncated.
                if (!networkSettings.EnableDHCP && !HasValidStaticAddresses(networkSettings))
                {
                    throw new ArgumentException("network settings contain invalid address values");
                }

                // Truncates the file at once; a failure after this point may leave it partly
                // written, and the error is logged and passed on, so networking is not restarted.
                StreamWriter sw = File.CreateText(interfacesFilePath);

                // DHCP and static output share the same loopback stanza and auto line; only the
                // iface method and the address lines differ.
                if (networkSettings.EnableDHCP)
                {
                    sw.Write("#This file describes the network interfaces available on your system" +
                     "and how to activate them. For more information, see interfaces(5).\n");
                    sw.Write("#The loopback network interface\n");
                    sw.Write("auto lo\n");
                    sw.Write("iface lo inet loopback\n");
                    sw.Write("#Default network\n");
                    sw.Write($"auto {_interfaceName}\n");
                    sw.Write($"iface {_interfaceName} inet dhcp\n");
                }
                else // StaticIp
                {
                    sw.Write("#This file describes the network interfaces available on your system" +
                      "and how to activate them. For more information, see interfaces(5).\n");
                    sw.Write("#The loopback network interface\n");
                    sw.Write("auto lo\n");
                    sw.Write("iface lo inet loopback\n");
                    sw.Write("#Default network\n");
                    sw.Write($"auto {_interfaceName}\n");
                    sw.Write($"iface {_interfaceName} inet static\n");
                    sw.Write($"address {networkSettings.IpAddress}\n");
                    sw.Write($"netmask {networkSettings.SubnetMask}\n");
                    // The gateway line is left out when no gateway is given, since
                    // HasValidStaticAddresses accepts an empty gateway.
                    if (!string.IsNullOrEmpty(networkSettings.DefaultGateway))
                    {
                        sw.Write($"gateway {networkSettings.DefaultGateway}\n");
                    }

                    // Only the first DNS server is written, the same single entry
                    // HasValidStaticAddresses checks.
                    if (!string.IsNullOrEmpty(networkSettings.DNSServers.FirstOrDefault()))
                    {
                        sw.Write($"dns-nameservers {networkSettings.DNSServers.FirstOrDefault()}\n");
                    }
                }
                sw.Close();
                _logger.Info("Rewrite file /etc/network/interfaces was successful");

            }
            catch (Exception ex)
            {
                _logger.Error($"Rewrite file {interfacesFilePath} was failed. Error: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Restart network
        /// </summary>
        private void ApplyNetworkSettings(NetworkSettings networkSettings)
        {
            if (networkSettings is null)
                throw new ArgumentNullException("NetworkSettings is null");


            try
            {               
                // The shell && makes the networking restart run only if the address flush
                // succeeded.
                BashHelper.ExecuteBashCommand($"sudo ip addr flush dev {_interfaceName}" + " && " + $"sudo /etc/init.d/networking restart");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so Update still goes on to re-read the
                // settings.
                _logger.Error(ex.Message ?? "");
            }
        }

        private static bool IsValidAddressValue(string value)
        {
            return !string.IsNullOrEmpty(value)
                   && !value.Any(c => char.IsWhiteSpace(c) || char.IsControl(c))
                   && IPAddress.TryParse(value, out _);
        }

        private static bool HasValidStaticAddresses(NetworkSettings networkSettings)
        {
            if (!IsValidAddressValue(networkSettings.IpAddress) || !IsValidAddressValue(networkSettings.SubnetMask))
                return false;

            // Gateway and DNS are optional: empty passes, but a present value must still be a
            // valid address.
            if (!string.IsNullOrEmpty(networkSettings.DefaultGateway) && !IsValidAddressValue(networkSettings.DefaultGateway))
                return false;

            string dns = networkSettings.DNSServers.FirstOrDefault();
            if (!string.IsNullOrEmpty(dns) && !IsValidAddressValue(dns))
                return false;

            return true;
        }

        /// <summary>
        /// The name is placed directly into a shell command and a sed expression, so it may hold
        /// only letters, digits, dots and hyphens; "lab-01.local" passes, while "a b" or "x;y"
        /// fails.
        /// </summary>
        private static bool IsSafeHostName(string hostName)
        {
            return !string.IsNullOrEmpty(hostName) && Regex.IsMatch(hostName, "^[A-Za-z0-9.-]+$");
        }

        private void ApplyNewHostName(string hostName)
        {
            // A refused name is logged, not thrown, so Update continues with the file edits and
            // the network restart.
            if (!IsSafeHostName(hostName))
            {
                _logger.Error("Host name contains invalid characters, it was not applied");
                return;
            }

            BashHelper.ExecuteBashCommand($"sudo hostname {hostName}");
        }

        private void EditHostsFiles(string hostName)
        {
            // The two try blocks are independent: a failure writing /etc/hostname is logged and
            // the /etc/hosts edit is still attempted.
            string hostNameFilePath = "/etc/hostname";
            try
            {
                _logger.Info("Start rewriting file /etc/hostname");
                // A refused name is written to neither this file nor the hosts file.
                if (!IsSafeHostName(hostName))
                {
                    _logger.Error($"Rewrite file {hostNameFilePath} was failed. Error: host name contains invalid characters");
                    return;
                }
                StreamWriter sw = File.CreateText(hostNameFilePath);
                sw.Write(hostName);
                sw.Close();
                _logger.Info("Rewrite file /etc/hostname was successful");
            }
            catch (Exception ex)
            {
                _logger.Error($"Rewrite file {hostNameFilePath} was failed. Error: {ex.Message}");
            }

            string hostsFilePath = "/etc/hosts";
            try
            {
                _logger.Info("Start rewriting file /etc/hosts");

                BashHelper.ExecuteBashCommand($"sudo sed -i 's/^127.0.1.1.*/127.0.1.1       {hostName}/' /etc/hosts");

                _logger.Info("Rewrite file /etc/hosts was successful");
            }
            catch (Exception ex)
            {
                _logger.Error($"Rewrite file {hostsFilePath} was failed. Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Method for getting Network Properties from NetworkInterface
        /// </summary>
        /// <returns>List of Appliance Network Adapters</returns>
        private List<NetworkSettings> GetNetworksProperties(IEnumerable<IPInterfaceProperties> ipInterfaces)
        {
            List<NetworkSettings> settings = new List<NetworkSettings>();

            // An interface with two IPv4 addresses yields two entries that share the same gateway
            // and DNS values.
            foreach (var v in ipInterfaces)
            {
                foreach (UnicastIPAddressInformation ip in v.UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip.Address))
                    {
                        if (ip?.Address != null)
                        {
                            string address = ip.Address.ToString();
                            string gateway = GetDefaultGateway(v)?.Address?.ToString();
                            string dns = GetDefaultDns(v);
                            string maskStr = ip.IPv4Mask.ToString();

                            // The host name here is a fixed placeholder;
                            // GetApplianceNetworkSettings takes the real name from /etc/hostname.
                            var set = new NetworkSettings(
                                                    "host name",
                                                    address,
                                                    maskStr,
                                                    gateway,
                                                    new List<string>() { dns },
                                                    false);
                            settings.Add(set);
                        }
                    }
                }
            }
            return settings;
        }


        private GatewayIPAddressInformation GetDefaultGateway(IPInterfaceProperties properties)
        {
            if (properties == null)
                return null;

            // Picks the first IPv4 gateway, or returns null when the interface has none, which
            // gives an empty gateway in the resulting settings.
            return properties.GatewayAddresses.FirstOrDefault(p => p.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
        }

        /// <summary>
        /// Returns the first IPv4 DNS server as text; null properties give an empty string, while a
        /// missing IPv4 server gives null.
        /// </summary>
        private string GetDefaultDns(IPInterfaceProperties properties)
        {
            if (properties == null)
                return "";

            IPAddressCollection DnsCollection = null;

            if (properties != null)
            {
                DnsCollection = properties.DnsAddresses;

                if (DnsCollection != null)
                    return DnsCollection.FirstOrDefault(p => p.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.ToString();
            }

            return null;
        }

        /// <summary>
        /// Wait until step vm gets the ip address
        /// </summary>
        private string WaitForValidIpAddress(uint secondsBeforeNextIpCheck, string zeroConfigNetworkStartsWith)
        {
            _logger.Info("Checking Setup VM current IP address...");

            var ipAddress = OpenSSLHelper.IPAddress;

            // Loops until the address is non-empty and outside the link-local prefix, checking
            // once every secondsBeforeNextIpCheck seconds with no upper limit on attempts.
            while (string.IsNullOrEmpty(ipAddress) || ipAddress.StartsWith(zeroConfigNetworkStartsWith))
            {
                if (!string.IsNullOrEmpty(ipAddress) && ipAddress.StartsWith(zeroConfigNetworkStartsWith))
                {
                    _logger.Info("Setup VM IP address is from Zero Config (Bonjour) pool. Can't use it.");                    
                }

                _logger.Info($"Correct Setup VM IP address is not available yet. Waiting for IP ({secondsBeforeNextIpCheck} seconds)...");
                // With the constructor's value of 30, each failed check delays construction by
                // another 30 seconds.
                Thread.Sleep(TimeSpan.FromSeconds(secondsBeforeNextIpCheck));

                ipAddress = OpenSSLHelper.IPAddress;
                _logger.Info($"Setup VM current IP address is: {ipAddress}");
            }

            return ipAddress;
        }
    }
}
