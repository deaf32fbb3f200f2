/*
 * Reads and rewrites the Linux appliance's IPv4 network configuration and host name. Construction
 * blocks until a usable address appears, detects the interface name with ifconfig, then captures
 * the current address, mask, gateway and DNS into ApplianceSettings. Update writes
 * /etc/network/interfaces, sets the host name live and in /etc/hostname and /etc/hosts, flushes
 * and restarts networking, and finally re-reads the settings. File writes and the networking
 * restart log their errors instead of throwing, so one failed step does not stop the later ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Extensions.Configuration;
using NLog;
using LanroLia.Common.Appliance;
using LanroLia.Common.Log;
using LanroLia.Common.Security;
using LanroLia.Utils.Linux;

namespace LanroLia.Core.Appliance.Network
{
    internal class NetworkConfigurationLinux: INetworkConfiguration
    {
        #region Private Constants ----------------------------------------------------
        /// <summary>
        /// Prefix of the link-local range that hosts self-assign when no address has been handed
        /// out; an address starting with it is treated as not yet configured.
        /// </summary>
        private const string IP_ZERO_CONFIG = "169.254.";
        /// <summary>
        /// Delay between polls in WaitForValidIpAddress; there is no limit on the number of polls.
        /// </summary>
        private const uint TIME_OUT_BEFORE_NEXT_IP_CHECK = 30; // seconds
        #endregion ------------------- END OF SECTION -------- Private Constants --------

        #region Private Static Data Members ------------------------------------------
        private static ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// Static, so every instance shares it; each constructor overwrites it with the detected
        /// name, and the interfaces file and the flush command both use it.
        /// </summary>
        protected static string _interfaceName = "eth0";

        /// <summary>
        /// One to 63 characters per label, starting and ending with a letter or digit with hyphens
        /// allowed inside, labels joined by dots: "lab-01.local" matches, "-lab" and "a..b" do not.
        /// </summary>
        private static readonly Regex _hostNameRegex = new Regex(@"^[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?)*$");
        #endregion ------------------- END OF SECTION -------- Private Static Data Members --------

        #region Protected Constants ---------------------------------------------------
        protected const string _interfacesFileName = "\\interfaces";
        protected const string _hostNameFileName = "\\hostname";
        protected const string _hostsFileName = "\\hosts";
        protected const string _defaultHostName = "LanroLia";
        #endregion ------------------- END OF SECTION -------- Protected Constants ---------------------------------------------------

        #region Constructors ---------------------------------------------------------
        /// <summary>
        /// The order matters: the IP wait runs first so the later interface lookup and settings
        /// read see a configured network.
        /// </summary>
        public NetworkConfigurationLinux()
        {
            WaitForValidIpAddress(TIME_OUT_BEFORE_NEXT_IP_CHECK, IP_ZERO_CONFIG);
            // Takes the first field of the first ifconfig line that contains HWaddr and strips the
            // newline from the shell output.
            _interfaceName = BashHelper.ExecuteBashCommandWithRedirectOutput("sudo ifconfig -a | grep -m 1 HWaddr | awk '{print $1}'").Replace("\n", string.Empty);
            UpdateNetworkSettings();
        }

        
        #endregion ------------------- END OF SECTION -------- Constructors --------

        #region Public Properties -----------------------------------------------------
        /// <summary>
        /// Set at construction and again at the end of each Update, so it reflects the state read
        /// back from the system rather than the values passed in.
        /// </summary>
        public NetworkSettings ApplianceSettings { get; private set; }
        #endregion ------------------- END OF SECTION -------- Public Properties --------

        #region Components -------------------------------------------------

        private void UpdateNetworkSettings()
        {
            _logger.Trace("Get appliance network settings...");
            ApplianceSettings = GetApplianceNetworkSettings();
        }
        
        /// <summary>
        /// Builds a fresh snapshot from the live interfaces plus the host name file; the
        /// placeholder host name from GetNetworksProperties is replaced here.
        /// </summary>
        private NetworkSettings GetApplianceNetworkSettings()
        {
            string hostname = string.Empty;

            var ipInterfaces = LanroLia.Utils.NetHelper.GetIpInterfaces();
            var networkProperties = GetNetworksProperties(ipInterfaces);
            
            // Because && binds tighter than ||, the predicate picks the first entry, in interface
            // order, whose address begins with "172." or "192."; when none does, network is null
            // and all four values below are null.
            var network = networkProperties?.Find(x => x.IpAddress.StartsWith("172.") || !x.IpAddress.Equals("172.0.0.1") && x.IpAddress.StartsWith("192."));
            string ip = network?.IpAddress;
            string subnetMask = network?.SubnetMask;
            string gateway = network?.DefaultGateway;
            string dns = network?.DNSServer;
            

            // The file text is used as read, with no trimming.
            hostname = File.ReadAllText("/etc/hostname"); 
                
            _logger.Trace("HostName: " + hostname);
            
            // With no matching interface both ip and mask are null, so the hostname-only
            // constructor with true is returned instead.
            if (!string.IsNullOrEmpty(ip) || !string.IsNullOrEmpty(subnetMask))
            {
                return new NetworkSettings(hostname, ip, subnetMask, gateway, dns);
            }
            
            return new NetworkSettings(hostname, true);
                
            
        }
        /// <summary>
        /// The interfaces file must be written before the networking restart, because the restart
        /// is what loads it; the final re-read updates ApplianceSettings. A null argument throws
        /// ArgumentNullException from the first step, before any host name work.
        /// </summary>
        public void Update(NetworkSettings networkSettings)
        {
            _logger.Trace("Write network setting to file...");
            WriteNetworkSettingsToFile(networkSettings);
            _logger.Trace("Apply New HostName...");
            ApplyNewHostName(networkSettings.HostName);
            _logger.Trace("Edit Hosts Files...");
            EditHostsFiles(networkSettings.HostName);
            _logger.Trace("Apply Network Settings...");
            ApplyNetworkSettings(networkSettings);
            UpdateNetworkSettings();
        }

        /// <summary>
        /// Passes all four values straight to OsServices without checking them.
        /// </summary>
        public void ShareFolder(string shareName, string folderPath, string username, string password)
        {   
            OsServices.ShareFolder(shareName, folderPath, username, password);
        }   

        private void WriteNetworkSettingsToFile(NetworkSettings networkSettings)
        {
            // This check sits outside the try block, so the exception reaches the caller.
            if (networkSettings == null)
            {
                throw new ArgumentNullException("NetworkSettings is null");
            }

            var str = string.Empty;
            try
            {
                _logger.Info("Start rewrite file /etc/network/interfaces");

                // Only static settings are validated, because the DHCP branch writes none of the
                // supplied addresses. On failure the method returns before CreateText, so the
                // existing file is left as it was.
                if (!networkSettings.EnableDHCP && !AreValidStaticSettings(networkSettings))
                {
                    _logger.Error("Rewrite file /etc/network/interfaces was failed. Error: invalid network settings");
                    return;
                }
                
                var path = "/etc/network/interfaces";
                // CreateText truncates the file, so everything it needs is written below.
                StreamWriter writer = File.CreateText(path);
                
                if (networkSettings.EnableDHCP)
                {
                    writer.Write("#This file describes the network interfaces available on your systemand how to activate them. For more information, see interfaces(5).\n");
                    writer.Write("#The loopback network interface\n");
                    writer.Write("auto lo\n");
                    writer.Write("iface lo inet loopback\n");
                    writer.Write("#Default network\n");
                    writer.Write("auto " + _interfaceName + "\n");
                    writer.Write("iface " + _interfaceName + " inet dhcp\n");
                }
                else
                {
                    writer.Write("#This file describes the network interfaces available on your systemand how to activate them. For more information, see interfaces(5).\n");
                    writer.Write("#The loopback network interface\n");
                    writer.Write("auto lo\n");
                    writer.Write("iface lo inet loopback\n");
                    writer.Write("#Default network\n");
                    writer.Write("auto " + _interfaceName + "\n");
                    writer.Write("iface " + _interfaceName + " inet static\n");
                    writer.Write("address " + networkSettings.IpAddress + "\n");
                    writer.Write("netmask " + networkSettings.SubnetMask + "\n");

                    // Gateway and DNS are optional; their lines are omitted when empty, matching
                    // the optional checks in AreValidStaticSettings.
                    if(!string.IsNullOrEmpty(networkSettings.DefaultGateway))
                    {
                        writer.Write("gateway " + networkSettings.DefaultGateway + "\n");    
                    }

                    if(!string.IsNullOrEmpty(networkSettings.DNSServer))
                    {
                        writer.Write("dns-nameservers " + networkSettings.DNSServer + "\n");    
                    }
                }
                writer.Close();

                _logger.Info("Rewrite file /etc/network/interfaces was successful");
            }
            catch (System.Exception ex)
            {
                _logger.Error("Rewrite file /etc/network/interfaces was failed. Error: " + ex.Message);
            }
        }
        
        /// <summary>
        /// The new values reach the system only through the interfaces file written earlier. This
        /// step removes the interface's current addresses and restarts networking, and the shell's
        /// &amp;&amp; runs the restart only if the flush succeeds.
        /// </summary>
        private void ApplyNetworkSettings(NetworkSettings networkSettings)
        {
            if (networkSettings == null)
            {
                throw new ArgumentNullException("NetworkSettings is null");
            }
            try
            {
                BashHelper.ExecuteBashCommand("sudo ip addr flush dev " + _interfaceName + " && sudo /etc/init.d/networking restart");
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message ?? "");
            }
        }


        /// <summary>
        /// The name is validated before it is placed into the shell command; an invalid name is
        /// logged and the live host name stays unchanged.
        /// </summary>
        private void ApplyNewHostName(string hostName)
        {
            if (!IsValidHostName(hostName))
            {
                _logger.Error("Invalid host name: " + hostName);
                return;
            }
            BashHelper.ExecuteBashCommand("sudo hostname " + hostName);
        }

        /// <summary>
        /// The two try blocks are independent, so a failure writing /etc/hostname still lets
        /// /etc/hosts be edited.
        /// </summary>
        private void EditHostsFiles(string hostName)
        {
            try
            {
                _logger.Info("Start rewriting file /etc/hostname");
                StreamWriter writer = File.CreateText("/etc/hostname");
                writer.Write(hostName);
                writer.Close();
                _logger.Info("Rewrite file /etc/hostname was successful");
            }
            catch (System.Exception ex)
            {
                _logger.Error("Rewrite file /etc/hostname was failed. Error: " + ex.Message);
            }

            try
            {
                _logger.Info("Start rewriting file /etc/hosts");
                if (!IsValidHostName(hostName))
                {
                    _logger.Error("Rewrite file /etc/hosts was failed. Error: invalid host name " + hostName);
                    return;
                }
                BashHelper.ExecuteBashCommand("sudo sed -i 's/^127.0.1.1.*/127.0.1.1       " + hostName + "/' /etc/hosts");
                _logger.Info("Rewrite file /etc/hosts was successful");                
            }
            catch (System.Exception ex)
            {
                _logger.Error("Rewrite file /etc/hosts was failed. Error: " + ex.Message);
            }
        }

        private static bool IsValidHostName(string hostName)
        {
            // The 253 limit covers the whole dotted name, while the regex limits each label.
            return !string.IsNullOrEmpty(hostName) && hostName.Length <= 253 && _hostNameRegex.IsMatch(hostName);
        }

        private static bool AreValidStaticSettings(NetworkSettings networkSettings)
        {
            return IsValidAddress(networkSettings.IpAddress)
                && IsValidAddress(networkSettings.SubnetMask)
                && (string.IsNullOrEmpty(networkSettings.DefaultGateway) || IsValidAddress(networkSettings.DefaultGateway))
                && (string.IsNullOrEmpty(networkSettings.DNSServer) || IsValidAddressList(networkSettings.DNSServer));
        }

        /// <summary>
        /// Whitespace and control characters are rejected because each value becomes part of a line
        /// in the interfaces file. IPAddress.TryParse also accepts IPv6 and shortened IPv4 forms.
        /// </summary>
        private static bool IsValidAddress(string value)
        {
            return !string.IsNullOrEmpty(value)
                && !value.Any(c => char.IsWhiteSpace(c) || char.IsControl(c))
                && IPAddress.TryParse(value, out _);
        }

        private static bool IsValidAddressList(string value)
        {
            // Checked before the split because splitting is only on spaces, so a newline or tab
            // would otherwise stay inside a part.
            if (value.Any(c => char.IsControl(c)))
            {
                return false;
            }
            var parts = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > 0 && parts.All(IsValidAddress);
        }
        
        /// <summary>
        /// Produces one entry per non-loopback IPv4 unicast address; addresses on the same
        /// interface share that interface's gateway and DNS.
        /// </summary>
        private List<NetworkSettings> GetNetworksProperties(IEnumerable<IPInterfaceProperties> ipInterfaces)
        {
            List<NetworkSettings> networkProperties = new List<NetworkSettings>();
            foreach (IPInterfaceProperties ipProperties in ipInterfaces)
            {
                foreach (UnicastIPAddressInformation ua in ipProperties.UnicastAddresses)
                {
                    if (ua.Address.AddressFamily != AddressFamily.InterNetwork)
                        continue;

                    if (IPAddress.IsLoopback(ua.Address))
                        continue;

                    if (ua?.Address == null)
                        continue;

                    var ip =ua.Address.ToString();
                    var gateway = GetDefaultGateway(ipProperties)?.Address?.ToString();
                    var dns = GetDefaultDns(ipProperties);
                    var netMask = ua.IPv4Mask.ToString();
                    // "host name" is a placeholder; GetApplianceNetworkSettings reads the real
                    // name from /etc/hostname.
                    networkProperties.Add(new NetworkSettings("host name", ip, netMask, gateway, dns));
                }

            }
            return networkProperties;
        }
        
        /// <summary>
        /// Returns the interface's first IPv4 gateway, or null when there is none.
        /// </summary>
        private GatewayIPAddressInformation GetDefaultGateway(IPInterfaceProperties properties) => 
            properties?.GatewayAddresses?.FirstOrDefault(p => p.Address.AddressFamily == AddressFamily.InterNetwork);

        /// <summary>
        /// Returns an empty string only for a null argument; an interface without an IPv4 DNS
        /// server yields null.
        /// </summary>
        private string GetDefaultDns(IPInterfaceProperties properties)
        {
            if (properties == null)
            {
                return "";
            }

            return properties?.DnsAddresses?.FirstOrDefault(p => p.AddressFamily == AddressFamily.InterNetwork)?.ToString();
        }
        #endregion ----------------------------- Components -------------------

        #region General Checking -------------------------------------------------
        
        private string WaitForValidIpAddress(uint secondsBeforeNextIpCheck, string zeroConfigNetworkStartsWith)
        {
            _logger.Info("Checking Setup VM current IP address...");
            var ipAdress = OpenSSLHelper.IPAddress;
            while (string.IsNullOrEmpty(ipAdress) || ipAdress.StartsWith(zeroConfigNetworkStartsWith))
            {
                if (!string.IsNullOrEmpty(ipAdress) && ipAdress.StartsWith(zeroConfigNetworkStartsWith))
                {
                    _logger.Info("Setup VM IP address is from Zero Config (Bonjour) pool. Can't use it.");
                }

                _logger.Info($"Correct Setup VM IP address is not available yet. Waiting for IP ({secondsBeforeNextIpCheck} seconds)...");
                Thread.Sleep(TimeSpan.FromSeconds(secondsBeforeNextIpCheck));

                // Obtain possibly changed IP address.
                ipAdress = OpenSSLHelper.IPAddress;
                _logger.Info("Setup VM current IP address is: " + ipAdress);
            }

            return ipAdress;
        }
        #endregion ------------------- END OF SECTION -------- General Checking --------
    }
}
