/*
 * Reads and changes the host name and network adapter settings through a shell-side admin script
 * and two host files. Adapter queries run the get command, deserialize its JSON output and turn
 * each entry into a NetworkAdapterInfo in CreateAdapterInfo, which also stores it in a
 * per-instance cache keyed by adapter name. Updates serialize the new settings to JSON, pass them
 * Base64-encoded to the set command and check the returned status; a failed status becomes an
 * InvalidOperationException. After a master adapter is updated, a slave found in the cache under
 * that master gets its MTU, enable and autoconnect values mirrored, so that step finds nothing
 * unless an earlier query filled the cache.
 */
using NLog;
using LanroLia.NetworkManager.Network.Helpers;
using LanroLia.NetworkManager.Network.Types;
using LanroLia.Utils.Linux;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace LanroLia.NetworkManager.Network
{
    /// <summary>
    /// The implementation of the <see cref="INetworkConfigurationManager"/> interface
    /// based on the network-admin.sh script.
    /// </summary>
    internal sealed class ScriptNetworkConfigurationManager : INetworkConfigurationManager
    {
        /// <summary>
        /// Used when the constructor receives a null or empty host name path.
        /// </summary>
        internal const string DefaultHostNameFileName = "/etc/hostname";
        /// <summary>
        /// Used when the constructor receives a null or empty hosts path.
        /// </summary>
        internal const string DefaultHostsFileName = "/etc/hosts";
        /// <summary>
        /// Command text handed to BashToShellAdapter; its output must be the JSON that
        /// GetAdaptersScriptOutput deserializes.
        /// </summary>
        private const string GetNetworkSettingsCommand = "iface_params get";
        /// <summary>
        /// The Base64 payload is appended after a single space when the command is built.
        /// </summary>
        private const string UpdateNetworkSettingsCommand = "iface_params set -c";

        /// <summary>
        /// Called on every adapter that CreateAdapterInfo builds, after the adapter has been
        /// cached.
        /// </summary>
        private IAdapterInfoHardCoder _adapterInfoHardCoder;
        private readonly string LinuxHostNameFileName;
        private readonly string LinuxHostsFileName;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Keyed by adapter Id, which is the script's adapter name. Every query writes to it;
        /// TryGetNetworkAdapter and the slave lookup read it. Entries are replaced on each query
        /// and never removed.
        /// </summary>
        private readonly ConcurrentDictionary<string, NetworkAdapterInfo> _cachedAdapters
            = new ConcurrentDictionary<string, NetworkAdapterInfo>();

        /// <param name="hostNameFileName">Host name file (setting; default /etc/hostname).</param>
        /// <param name="hostsFileName">Hosts file (setting; default /etc/hosts).</param>
        public ScriptNetworkConfigurationManager(IAdapterInfoHardCoder adapterInfoHardCoder,
            string hostNameFileName = null, string hostsFileName = null)
        {
            _adapterInfoHardCoder = adapterInfoHardCoder;
            // An empty string behaves like an omitted argument, so "" also selects the default
            // path.
            LinuxHostNameFileName = string.IsNullOrEmpty(hostNameFileName) ? DefaultHostNameFileName : hostNameFileName;
            LinuxHostsFileName = string.IsNullOrEmpty(hostsFileName) ? DefaultHostsFileName : hostsFileName;
        }

        #region Public methods
        /// <summary>
        /// Gets current host name.
        /// </summary>
        /// <returns>The host name.</returns>
        public string GetHostName()
        {
            // TrimEnd drops the trailing newline, so a file holding "node1\n" returns "node1".
            var hostName = File.ReadAllText(LinuxHostNameFileName).TrimEnd();
            return hostName;
        }

        /// <summary>
        /// Gets the network adapter.
        /// </summary>
        /// <param name="adapterId">A network adapter identifier.</param>
        /// <returns>An instance of the network adapter.</returns>
        public NetworkAdapterInfo GetNetworkAdapter(string adapterId)
        {
            NetworkAdapterInfo adapterInfo = null;
            // Runs the get command on every call without consulting the cache, then compares
            // adapterId ordinally and case-sensitively against each entry's "name" field.
            var itemToken = GetAdaptersScriptOutput().Result.FirstOrDefault(item => adapterId.Equals(item["name"].Value<string>()));
            if (itemToken != null)
            {
                var result = itemToken.ToObject<ScriptSuccessResult>();
                // Building the info also stores it in the cache as a side effect.
                adapterInfo = CreateAdapterInfo(result);
            }
            else
            {
                _logger.Error("Could not find network adapter [{0}]!", adapterId);
                // An unknown adapter is logged and thrown, so callers never receive null.
                throw new ArgumentException(string.Format("Could not find network adapter [{0}]!", adapterId));
            }

            return adapterInfo;
        }

        /// <summary>
        /// Gets network adapters.
        /// </summary>
        /// <returns>Network adapters list.</returns>
        public List<NetworkAdapterInfo> GetNetworkAdapters()
        {
            var adapters = new List<NetworkAdapterInfo>();
            // A failed script status has already been turned into an InvalidOperationException by
            // this point.
            var scriptResultProps = GetAdaptersScriptOutput().Result;
            foreach (var item in scriptResultProps)
            {
                // Every entry, slaves included, passes through CreateAdapterInfo, so slaves reach
                // the cache even though they are filtered out below.
                var result = item.ToObject<ScriptSuccessResult>();
                var adapterInfo = CreateAdapterInfo(result);
                adapters.Add(adapterInfo);
            }

            _logger.Debug("{0} has retrieved {1} adapters", typeof(ScriptNetworkConfigurationManager), adapters.Count);
            // The logged count includes slaves while the returned list excludes them. For example,
            // three entries with one slave log 3 and return 2.
            return adapters.Where(a => !a.IsSlave).ToList();
        }

        /// <summary>
        /// Sets host name.
        /// </summary>
        /// <param name="hostName">Host name.</param>
        public void SetHostName(string hostName)
        {
            // The running host name is set first. Quoting keeps a name containing spaces or shell
            // characters as a single argument.
            BashToShellAdapter.ExecuteBashCommand($"hostname {QuoteShellArgument(hostName)}");

            var previousHostName = string.Empty;

            // CreateText replaces the whole file, and the name is written without a trailing
            // newline.
            using (var sw = File.CreateText(LinuxHostNameFileName))
            {
                sw.Write(hostName);
            }

            // The hosts file is read in full, its host name entry is rewritten by EtcHostsHelper,
            // and the result is written back over the file.
            var hostsContent = File.ReadAllText(LinuxHostsFileName);
            hostsContent = EtcHostsHelper.SetHostName(hostsContent, hostName);
            using (var sw = File.CreateText(LinuxHostsFileName))
            {
                sw.Write(hostsContent);
            }

            _logger.Info("Host name was changed from [{0}] to [{1}]", previousHostName, hostName);
        }

        /// <summary>
        /// Updates the network adapter settings.
        /// </summary>
        /// <param name="adapterId">An network adapter identifier.</param>
        /// <param name="settings">New adapter settings.</param>
        public void UpdateNetworkAdapterSettings(string adapterId, NetworkAdapterSettings settings)
        {
            // The master is updated first. The slave step runs only if this call did not throw.
            UpdateNetworkAdapterSettingsInternal(adapterId, settings);
            UpdateSlaveNetworkAdapterSettings(adapterId, settings);
        }

        private void UpdateNetworkAdapterSettingsInternal(string adapterId, NetworkAdapterSettings settings)
        {
            _logger.Info("Updating network adapter settings for adapter [{0}]", adapterId);
            _logger.Debug("New settings: {@0}", settings);

            // Needed to resend the adapter's current DNS search list. An unknown adapter throws
            // ArgumentException here, before the script is run.
            var adapterToUpdate = TryGetNetworkAdapter(adapterId);

            // Serialization only happens when debug logging is on; the added converter handles the
            // IPAddress members.
            if (_logger.IsDebugEnabled)
            {
                var serializerSettings = new JsonSerializerSettings();
                serializerSettings.Converters.Add(new IPAddressJsonConverter());
                _logger.Debug("AdapterToUpdate: " + Environment.NewLine + JsonConvert.SerializeObject(adapterToUpdate, serializerSettings));
            }

            //// Must be configured with parameters. All these parameters have to send to the script:
            //// $ iface_params set -c <base64 string>
            //// Where source JSON:
            ////{ "name": "mgmt", "ip_address": "192.168.0.2", "netmask_prefix": "16", "enable_dhcp": false, "default_gateway": "192.168.0.1", "mtu": "1500", "search": [], "dns_servers": [ "127.0.0.1" ] }
            var scriptInput = new ScriptInput
            {
                Name = adapterId,
                IpAddress = settings.IPv4Settings?.IpAddress?.ToString(),
                EnableDHCP = settings.IPv4Settings?.IsDhcpEnabled ?? false,
                DnsServers = settings.IPv4Settings?.DnsServers?.Select(item => item.ToString()).ToList(),
                Search = adapterToUpdate.IPv4Properties?.DnsSearchServers?.ToList(),
                DefaultGateway = settings.IPv4Settings?.Gateway?.ToString(),
                Mtu = settings.Mtu,
                NetmaskPrefix = GetPrefixLengthFromSubnetMask(settings.IPv4Settings?.SubnetMask),
                IsEnabled = settings.IsEnabled ?? true,
                Autoconnect = settings.Autoconnect ?? true,
                MacAddress = string.Empty,
            };

            var scriptInputJson = JsonConvert.SerializeObject(scriptInput);
            _logger.Debug("Script input data: " + scriptInputJson);

            // Base64 output uses only letters, digits, '+', '/' and '=', so the JSON travels as
            // one shell word without quoting.
            var inputBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(scriptInputJson));
            _logger.Debug("Update network settings command: " + inputBase64);

            var scriptResultRaw = BashToShellAdapter.ExecuteBashCommandWithRedirectOutput(UpdateNetworkSettingsCommand + " " + inputBase64);
            // Splits on both CR and LF and drops empty entries. With two or more lines, the second
            // line is taken as the result and later lines are ignored; with one line, the whole
            // output is used. For example, "notice\n{...}" yields "{...}".
            var scriptResultRawSplitted = scriptResultRaw?.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
            var resultRaw = scriptResultRawSplitted.Length > 1 ? scriptResultRawSplitted[1] : scriptResultRaw;
            var operationResult = JsonConvert.DeserializeObject<ScriptOutput>(resultRaw);
            if (operationResult.Status.Equals(ExecutionStatus.Failed))
            {
                // On failure, the first element of Result is read as the error record that
                // supplies the message and error data.
                var result = operationResult.Result.First.ToObject<ScriptErrorResult>();
                _logger.Error("Error updating network adapter settings! Message: [{0}] \nError Data: [{1}]", result.Message, result.ErrorData);
                throw new InvalidOperationException(string.Format("Error updating network adapter settings! Message: [{0}] \nError Data: [{1}]", result.Message, result.ErrorData));
            }

            _logger.Info("Network adapter settings for adapter [{0}] were updated successfully.", adapterId);
        }

        private NetworkAdapterInfo TryGetNetworkAdapter(string adapterId)
        {
            // The cache is checked first, so an adapter seen by an earlier query does not trigger
            // another script run. The returned data is whatever that earlier query produced.
            _cachedAdapters.TryGetValue(adapterId, out NetworkAdapterInfo adapterInfo);
            if (adapterInfo == null)
            {
                adapterInfo = GetNetworkAdapter(adapterId);
            }

            return adapterInfo;
        }

        private void UpdateSlaveNetworkAdapterSettings(string masterAdapterId, NetworkAdapterSettings settings)
        {
            try
            {
                // Only the cache is searched, and only the first slave whose Master equals the
                // master id is taken.
                var slaveAdapterInfo = _cachedAdapters.Values.FirstOrDefault(a => a.IsSlave && a.Master == masterAdapterId);
                if (slaveAdapterInfo == null)
                {
                    _logger.Info($"Slave adapter for '{masterAdapterId}' not found");
                    return;
                }

                _logger.Info($"Update network settings for slave adapter [Name: {slaveAdapterInfo.Name} (Mtu: {slaveAdapterInfo.Mtu}, IsEnabled: {slaveAdapterInfo.IsEnabled}, Autoconnect: {slaveAdapterInfo.Autoconnect})]");

                // An update is sent only when one of these three values differs. The slave's
                // addressing is carried over from its cached state rather than from the master's
                // settings.
                if (slaveAdapterInfo.Mtu != settings.Mtu ||
                    slaveAdapterInfo.IsEnabled != settings.IsEnabled ||
                    slaveAdapterInfo.Autoconnect != settings.Autoconnect)
                {
                    _logger.Info($"Update network settings for slave adapter [Name: {slaveAdapterInfo.Name}]");

                    // The slave's IPv4 block is rebuilt from the cache using its first unicast
                    // address and mask, first gateway and DNS list, so only MTU, enable and
                    // autoconnect change.
                    var newSettings = new NetworkAdapterSettings
                    {
                        Name = slaveAdapterInfo.Name,
                        Mtu = settings.Mtu,
                        IsEnabled = settings.IsEnabled,
                        Autoconnect = settings.Autoconnect,
                        IPv4Settings = new IPv4AdapterSettings
                        {
                            IsDhcpEnabled = slaveAdapterInfo.IPv4Properties.IsDhcpEnabled,
                            IpAddress = slaveAdapterInfo.IPv4Properties.UnicastAddresses?.FirstOrDefault()?.Address,
                            SubnetMask = slaveAdapterInfo.IPv4Properties.UnicastAddresses?.FirstOrDefault()?.SubnetMask,
                            Gateway = slaveAdapterInfo.IPv4Properties.GatewayAddresses?.FirstOrDefault(),
                            DnsServers = slaveAdapterInfo.IPv4Properties.DnsAddresses,
                        },
                    };
                    // The internal method is called rather than the public one, so there is no
                    // further slave step for the slave itself.
                    UpdateNetworkAdapterSettingsInternal(slaveAdapterInfo.Name, newSettings);
                }
                else
                {
                    _logger.Info($"Don't need change slave adapter");
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the master's update stays applied and the
                // caller sees success.
                _logger.Error("Update slave adapter failed: " + ex.Message);
                _logger.Debug("Update slave adapter failed: " + ex.StackTrace);
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Wraps the value in single quotes and turns each embedded quote into '\'' (close, escaped
        /// quote, reopen). For example, a'b becomes 'a'\''b'.
        /// </summary>
        private static string QuoteShellArgument(string value)
        {
            // A null or empty value yields an empty string with no quotes at all.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return "'" + value.Replace("'", "'\\''") + "'";
        }

        private ScriptOutput GetAdaptersScriptOutput()
        {
            var scriptResultJson = BashToShellAdapter.ExecuteCommandWithRedirectOutput(GetNetworkSettingsCommand);
            var scriptResult = JsonConvert.DeserializeObject<ScriptOutput>(scriptResultJson);
            // A failed status takes its message and error data from the first element of Result
            // and is raised as InvalidOperationException.
            if (scriptResult.Status.Equals(ExecutionStatus.Failed))
            {
                var result = scriptResult.Result.First.ToObject<ScriptErrorResult>();
                _logger.Error("Error getting network adapter settings! Message: [{0}] \nError Data: [{1}]", result.Message, result.ErrorData);
                throw new InvalidOperationException(string.Format("Error getting network adapter settings! Message: [{0}] \nError Data: [{1}]", result.Message, result.ErrorData));
            }

            return scriptResult;
        }

        private NetworkAdapterInfo CreateAdapterInfo(ScriptSuccessResult scriptResult)
        {
            _logger.Debug("Begin CreateAdapterInfo. Script output for the adapter: [{@0}]", scriptResult);

            // Id and Name are both the script's adapter name, so the cache key matches the
            // adapterId that callers look up.
            var adapter = new NetworkAdapterInfo
            {
                Id = scriptResult.Name,
                Name = scriptResult.Name,
                Description = scriptResult.Description,
                Mtu = scriptResult.Mtu,
                Master = scriptResult.Master,
            };

            // A missing or zero speed leaves Speed unset. Otherwise the value is scaled by one
            // million, so 1000 becomes 1,000,000,000.
            if (scriptResult.LinkSpeed.HasValue && scriptResult.LinkSpeed != 0)
            {
                adapter.Speed = scriptResult.LinkSpeed * 1000L * 1000;
            }

            // Autoconnect is true only for the On activation mode.
            adapter.Autoconnect = scriptResult.ActivationMode == ActivationModeEnum.On;

            try
            {
                if (!string.IsNullOrEmpty(scriptResult.MacAddress))
                {
                    // Colons are stripped and the text is uppercased so Parse receives plain hex,
                    // turning "aa:bb:cc:00:11:22" into "AABBCC001122". A parse failure is logged
                    // and leaves PhysicalAddress unset.
                    adapter.PhysicalAddress = PhysicalAddress.Parse(scriptResult.MacAddress.Replace(":", "").ToUpperInvariant());
                }
                else
                {
                    _logger.Warn("MAC address not found. Adapter: [{0}]", scriptResult.Name);
                }
            }
            catch (FormatException fex)
            {
                _logger.Error(fex, "Error reading MAC address: [{0}]. Adapter: [{1}]", scriptResult.MacAddress, scriptResult.Name);
            }

            adapter.IPv4Properties = new IPv4AdapterProperties
            {
                IsDhcpEnabled = scriptResult.EnableDHCP,
            };

            // A missing or unparsable address leaves UnicastAddresses unset. A prefix outside 0–32
            // makes GetSubnetMaskFromPrefixLength throw, and that exception is not caught here.
            if (IPAddress.TryParse(scriptResult.IpAddress, out var ipv4))
            {
                var unicastAddress = new UnicastAddressInfo
                {
                    Address = ipv4,
                    PrefixLength = scriptResult.NetmaskPrefix,
                    SubnetMask = GetSubnetMaskFromPrefixLength(scriptResult.NetmaskPrefix),
                };

                adapter.IPv4Properties.UnicastAddresses = new[]
                {
                    unicastAddress
                };
            }
            else
            {
                _logger.Warn("Error reading IP address: [{0}]. Adapter: [{1}]", scriptResult.IpAddress, scriptResult.Name);
            }

            var dnsAddresses = new List<IPAddress>(scriptResult.DnsServers.Count);
            foreach (var item in scriptResult.DnsServers)
            {
                if (IPAddress.TryParse(item, out var dnsAddress))
                {
                    dnsAddresses.Add(dnsAddress);
                }
                else
                {
                    _logger.Warn("Error reading DNS address: [{0}]. Adapter: [{1}]", item, scriptResult.Name);
                }
            }

            adapter.IPv4Properties.DnsAddresses = dnsAddresses.ToArray();
            adapter.IPv4Properties.DnsSearchServers = scriptResult.Search.ToArray();

            // An unparsable gateway leaves GatewayAddresses unset without a warning.
            if (IPAddress.TryParse(scriptResult.DefaultGateway, out var gateway))
            {
                adapter.IPv4Properties.GatewayAddresses = new[]
                {
                    gateway
                };
            }

            adapter.AdvancedProperties = new AdvancedAdapterProperties
            {
                SupportedLinkModes = scriptResult.SupportedLinkModes.ToArray(),
                AdvertisedLinkModes = scriptResult.AdvertisedLinkModes.ToArray(),
                DuplexMode = GetDuplexMode(scriptResult),
                Port = GetPort(scriptResult),
            };

            // The match is case-sensitive, so "up" in lowercase maps to Unknown.
            adapter.Status = scriptResult.Operstate switch
            {
                "UP" => NetworkAdapterStatus.Up,
                "DOWN" => NetworkAdapterStatus.Down,
                "UNKNOWN" => NetworkAdapterStatus.Unknown,
                _ => NetworkAdapterStatus.Unknown,
            };

            adapter.CableState = scriptResult.CableState switch
            {
                "PLUGGED" => CableStateStatus.Plugged,
                "UNPLUGGED" => CableStateStatus.Unplugged,
                _ => CableStateStatus.Unknown,
            };

            //// An adapter that is down and not administratively up reports an unknown cable state
            if (adapter.Status == NetworkAdapterStatus.Down && !scriptResult.Flags.Contains("UP"))
            {
                adapter.CableState = CableStateStatus.Unknown;
            }

            // The SLAVE flag hides the adapter from GetNetworkAdapters and makes it findable by
            // the slave update.
            if (scriptResult.Flags.Contains("SLAVE"))
            {
                adapter.IsSlave = true;
            }

            // Each build replaces any older cache entry with the same Id.
            _cachedAdapters[adapter.Id] = adapter;

            // Runs after caching, on the adapter that is then returned.
            _adapterInfoHardCoder.HardCodeAdapterProperties(adapter);

            _logger.Debug("Network adapter [{0}] was created successfully.", scriptResult.Name);
            return adapter;
        }

        private NetworkAdapterDuplexMode GetDuplexMode(ScriptSuccessResult ssr)
        {
            // The parse ignores case, and an unparsable value falls back to Unknown.
            if (Enum.TryParse(ssr.Duplex, true, out NetworkAdapterDuplexMode duplexMode))
            {
                return duplexMode;
            }

            _logger.Warn("Failed to parse Duplex Mode: [{0}]. Adapter: [{1}]", ssr.Duplex, ssr.Name);
            return NetworkAdapterDuplexMode.Unknown;
        }

        private NetworkAdapterPort GetPort(ScriptSuccessResult ssr)
        {
            if (Enum.TryParse(ssr.PortType, true, out NetworkAdapterPort port))
            {
                return port;
            }

            // "Twisted Pair" contains a space and so cannot match an enum member name; it is
            // mapped by hand.
            if (ssr.PortType?.Equals("Twisted Pair", StringComparison.OrdinalIgnoreCase) == true)
            {
                return NetworkAdapterPort.TwistedPair;
            }

            _logger.Warn("Failed to parse Port: [{0}]. Adapter: [{1}]", ssr.PortType, ssr.Name);
            return NetworkAdapterPort.Unknown;
        }

        private IPAddress GetSubnetMaskFromPrefixLength(int prefixLength)
        {
            // Rejects prefixes outside 0–32 before the byte cast below.
            if (prefixLength < 0 || prefixLength > 32)
            {
                throw new ArgumentOutOfRangeException(string.Format("Invalid Netmask Prefix length [{0}]", prefixLength));
            }

            // The library conversion is tried first; the string-based build below runs only if it
            // fails.
            if (IPNetwork2.TryToNetmask((byte)prefixLength, System.Net.Sockets.AddressFamily.InterNetwork, out var result))
            {
                return result;
            }

            var subnetBitsCount = (32 - prefixLength);

            // Builds a 32-character bit string. A prefix of 20 gives twenty 1s and twelve 0s.
            var mask = new string('1', prefixLength) + new string('0', subnetBitsCount);

            var subnetMaskParts = new StringBuilder();
            // Reads four 8-bit chunks as numbers, so prefix 20 yields 255.255.240.0.
            for (int i = 0; i < mask.Length; i += 8)
            {
                int part = Convert.ToInt32(mask.Substring(i, 8), 2);
                subnetMaskParts.Append(part).Append(".");
            }

            return IPAddress.Parse(subnetMaskParts.ToString().TrimEnd('.'));
        }

        private int GetPrefixLengthFromSubnetMask(IPAddress subnetMask)
        {
            // The library conversion is tried first; the bit counting below runs only if it fails
            // or returns no value.
            if (IPNetwork2.TryToCidr(subnetMask, out var cidr) && cidr.HasValue)
            {
                return cidr.Value;
            }

            // When the fallback is reached with a null mask, the result is 0.
            var valueBytes = subnetMask?.ToString().Split('.');

            var subnetBitsCount = 0;
            if (valueBytes == null)
            {
                return subnetBitsCount;
            }

            foreach (var valueBytesItem in valueBytes)
            {
                var valueBytesItemInt = byte.Parse(valueBytesItem);
                while (valueBytesItemInt != 0)
                {
                    subnetBitsCount += valueBytesItemInt & 1;
                    valueBytesItemInt = (byte)(valueBytesItemInt >> 1);
                }
            }

            return subnetBitsCount;
        }
        #endregion
    }
}
