/*
 * Reads and changes the host name and the interface settings on a system configured through
 * /etc/network/interfaces, by editing files and running shell commands. GetNetworkAdapters reports
 * live interfaces, while GetNetworkAdapter parses the interfaces file plus the files its last
 * source line matches, so the two can disagree. An update first rewrites the interface's stanza,
 * then flushes its addresses and restarts networking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using LanroLia.NetworkManager.Network.Helpers;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Utils;
using LanroLia.Utils.Linux;

namespace LanroLia.NetworkManager.Network
{
	internal sealed class NetworkConfigurationLinUbuntu16 : INetworkConfigurationManager
	{
		/// <summary>
		/// Format template in which {0} becomes the interface name. Its directory part is the only
		/// place BuildNetworkConfigurationFilePath will create files.
		/// </summary>
		private const string LinuxInterfacesDir = "/etc/network/interfaces.d/{0}";
		private const string InterfacesFileName = "/etc/network/interfaces";
		private const string HostNameFilePath = "/etc/hostname";
		private const string HostsFilePath = "/etc/hosts";

		/// <summary>
		/// Trimmed from the end of value tokens, because rows split only on '\n' keep the '\r' of
		/// CRLF files.
		/// </summary>
		private readonly char[] _intfDeletedCharacters = new[] { '\r', '\n', ' ' };
		private readonly char[] _intfSplitCharacters = new[] { '\t', ' ' };

		private static readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

		#region .Ctors
		public NetworkConfigurationLinUbuntu16()
		{
		}
		#endregion

		#region Public methods

		public string GetHostName()
		{
			try
			{
				_logger.Debug("Start getting hostname...");
				var name = File.ReadAllText(HostNameFilePath).TrimEnd(Environment.NewLine.ToCharArray());
				_logger.Debug($"hostname: {name}");
				return name;
			}
			catch (Exception e)
			{
				_logger.Error($"Failed to get hostname: '{e.Message}'.");
				throw;
			}
		}

		public void SetHostName(string newHostName)
		{
			try
			{
				_logger.Debug($"Start applying new hostname [{nameof(newHostName)}: {newHostName}]");
				// The running name is changed first, so if that command throws, neither file is
				// touched.
				ApplyNewHostName(newHostName);

				_logger.Debug($"Start editing hosts files");
				EditHostsFiles(newHostName);
			}
			catch (Exception e)
			{
				_logger.Error($"Failed to update hostname: '{e.Message}'.");
				throw;
			}
		}

		private void ApplyNewHostName(string hostName)
		{
			string shellCommand = $"sudo hostname {ShellQuote(hostName)}";
			BashToShellAdapter.ExecuteBashCommand(shellCommand);
		}

		/// <summary>
		/// Wraps the value in single quotes so the shell sees one literal word, and turns each
		/// embedded quote into '"'"'. Example: ab'c becomes 'ab'"'"'c'. Null or empty input is
		/// returned unchanged.
		/// </summary>
		private static string ShellQuote(string value)
		{
			if (string.IsNullOrEmpty(value)) return value;
			return "'" + value.Replace("'", "'\"'\"'") + "'";
		}

		private void EditHostsFiles(string hostName)
		{
			// /etc/hostname
			try
			{
				_logger.Info($"Start rewriting file /etc/hostname");
				var textWriter = File.CreateText(HostNameFilePath);
				textWriter.Write(hostName);
				textWriter.Close();
				_logger.Info($"Rewrite file /etc/hostname was successful");
			}
			catch (Exception e)
			{
				_logger.Error($"Rewrite file /etc/hostname was failed. Error: {e.Message}");
				throw;
			}
			// /etc/hosts
			try
			{
				_logger.Info($"Start rewriting file /etc/hosts");
				string hosts = File.ReadAllText(HostsFilePath);
				// Splitting and rejoining on '\n' leaves every other line, including any '\r',
				// exactly as it was.
				var rows = hosts.Split('\n');
				for (int i = 0; i < rows.Length; i++)
				{
					var row = rows[i];
					if (!row.StartsWith("127.0.1.1")) continue;
					var parts = row.Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries);
					var item = parts.Last();
					// The last whitespace-separated field is replaced on that line only.
					if (parts.Length > 1)
					{
						var index = row.LastIndexOf(item, StringComparison.Ordinal);
						rows[i] = row.Substring(0, index) + hostName + row.Substring(index + item.Length);
						hosts = string.Join("\n", rows);
					}
					break;
				}

				var textWriter = File.CreateText(HostsFilePath);
				textWriter.Write(hosts);
				textWriter.Close();
				_logger.Info($"Rewrite file /etc/hosts was successful");
			}
			catch (Exception e)
			{
				_logger.Error($"Rewrite file /etc/hosts was failed. Error: {e.Message}");
				throw;
			}
		}

		public List<NetworkAdapterInfo> GetNetworkAdapters()
		{
			// With system utils
			return GetSystemNetworkAdapters();
		}

		private List<NetworkAdapterInfo> GetSystemNetworkAdapters()
		{
			return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
				.Where(NetworkHelper.IsValidNetworkInterface)
				.Select(NetworkHelper.CreateAdapter)
				.ToList();
		}

		private List<NetworkAdapterInfo> GetNetworkAdaptersFromFile()
		{
			try
			{
				var resultAdapters = ParseConfiguration(InterfacesFileName, out var source);

				if (source != null)
				{
					var directoryName = Path.GetDirectoryName(source);
					var fileName = Path.GetFileName(source);

					if (Directory.Exists(directoryName))
					{
						foreach (var sourceFile in Directory.GetFiles(directoryName, fileName))
						{
							if (File.Exists(sourceFile))
							{
								var linkedAdapters = ParseConfiguration(sourceFile, out var otherSource);

								resultAdapters.AddRange(linkedAdapters);
							}
						}
					}
				}


				return resultAdapters;

			}
			catch (Exception e)
			{
				_logger.Error($"Failed to get network adapters info: '{e.Message}'");
				throw;
			}
		}

		public NetworkAdapterInfo GetNetworkAdapter(string adapterId)
		{
			// Ids are interface names taken from the files, with loopback excluded. The result is
			// null when no Id matches.
			var allAdapters = GetNetworkAdaptersFromFile();

			// The main interfaces file and the files it sources are searched.
			return allAdapters.FirstOrDefault(na => na.Id == adapterId);
		}

		public void UpdateNetworkAdapterSettings(string adapterId, NetworkAdapterSettings settings)
		{
			// The stanza is written before the restart so that the restart reads the new contents.
			WriteNetworkSettingsToFile(settings);

			ApplyNetworkSettings(settings.Name);
		}

		#endregion

		/// <summary>
		///  Write network settings to proper file
		/// </summary>
		/// <param name="settings">Network settings</param> 
		private void WriteNetworkSettingsToFile(NetworkAdapterSettings settings)
		{
			try
			{
				_logger.Debug($"Start writing network settings to file. \nNew settings: {JsonConvert.SerializeObject(settings)}");

				// A stanza that some file already defines is replaced in that same file. Otherwise
				// a new file named after the interface is created under interfaces.d.
				var filePath = FindInterfaceDefinitionFile(settings.Name);
				List<string> newConfiguration;

				if (filePath != null)
				{

					var fileData = File.ReadAllText(filePath);
					string[] rows = fileData.Split('\n');

					// The old lines are removed and the new stanza is appended at the end, so its
					// position in the file moves.
					newConfiguration = DeleteNetworkStrings(settings.Name, rows, out var _);

					var networkConfig = BuildNetworkConfiguration(settings);
					newConfiguration.AddRange(networkConfig);
				}
				else
				{
					filePath = BuildNetworkConfigurationFilePath(settings.Name);
					newConfiguration = BuildNetworkConfiguration(settings);
				}

				File.WriteAllLines(filePath, newConfiguration);

				_logger.Debug("End writing network settings to file");
			}
			catch (Exception e)
			{
				_logger.Error($"Rewrite file {InterfacesFileName} was failed. Error: {e.Message}");
				throw;
			}

		}

		/// <summary>
		/// Rejects names that would put the file outside interfaces.d. "eth0" gives
		/// /etc/network/interfaces.d/eth0 and is accepted. "../hosts" resolves to
		/// /etc/network/hosts and "a/b" to interfaces.d/a/b, and both throw ArgumentException.
		/// </summary>
		private string BuildNetworkConfigurationFilePath(string intfName)
		{
			var baseDirectory = Path.GetFullPath(Path.GetDirectoryName(LinuxInterfacesDir));
			var filePath = Path.GetFullPath(string.Format(LinuxInterfacesDir, intfName));

			if (!string.Equals(Path.GetDirectoryName(filePath), baseDirectory, StringComparison.Ordinal))
			{
				throw new ArgumentException($"Invalid interface name '{intfName}'.", nameof(intfName));
			}

			return filePath;
		}

		private List<string> BuildNetworkConfiguration(NetworkAdapterSettings networkSettings)
		{
			List<string> newConfiguration = new List<string>();

			newConfiguration.Add($"auto {networkSettings.Name}");

			// A null or false IsDhcpEnabled, or missing IPv4Settings, selects the static form.
			// Missing values then produce lines with an empty value.
			if (networkSettings != null && networkSettings.IPv4Settings?.IsDhcpEnabled == true)
			{
				newConfiguration.Add($"iface {networkSettings.Name} inet dhcp");
			}
			else
			{
				newConfiguration.Add($"iface {networkSettings.Name} inet static");
				newConfiguration.Add($"address {networkSettings.IPv4Settings?.IpAddress}");
				newConfiguration.Add($"netmask {networkSettings.IPv4Settings?.SubnetMask}");

				if (networkSettings.IPv4Settings?.Gateway != null)
				{
					newConfiguration.Add($"gateway {networkSettings.IPv4Settings?.Gateway}");
				}

				if (networkSettings.IPv4Settings?.DnsServers != null &&
				    networkSettings.IPv4Settings?.DnsServers.Length != 0)
				{
					foreach (var dnsServer in networkSettings.IPv4Settings?.DnsServers)
					{
						newConfiguration.Add($"dns-nameservers {dnsServer}");
					}
				}
			}

			if (networkSettings.IPv4Settings?.DnsServers != null &&
			    networkSettings.IPv4Settings?.DnsServers.Length != 0)
			{
				newConfiguration.Add($"dns-nameservers {string.Join(" ", networkSettings.IPv4Settings.DnsServers)}");
			}

			return newConfiguration;
		}

		private List<string> DeleteNetworkStrings(string intfName, string[] rows, out bool contain)
		{
			contain = false;
			var netintfFound = false;
			List<string> newConfiguration = new List<string>();

			for (int i = 0; i < rows.Length; i++)
			{
				var row = rows[i].TrimStart().TrimEnd();

				if (row.StartsWith("auto") || row.StartsWith("allow-"))
				{
					// Only the second field is compared, so eth0 in "auto eth1 eth0" is kept. A
					// line with a single field throws IndexOutOfRangeException.
					if (row.Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries)[1] == intfName)
						continue;

					netintfFound = false;
				}

				if (row.StartsWith("source"))
				{
					netintfFound = false;
				}

				if (row.StartsWith("iface"))
				{
					if (row.Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries)[1] == intfName)
					{
						netintfFound = true;
						contain = true;
						continue;
					}

					if (netintfFound)
					{
						netintfFound = false;
					}
				}

				if (!netintfFound)
				{
					newConfiguration.Add(rows[i]);
				}
			}

			return newConfiguration;
		}

		private void ApplyNetworkSettings(string intfName)
		{
			try
			{
				// Because of &&, the restart runs only when the flush succeeds.
				BashToShellAdapter.ExecuteBashCommand($"sudo ip addr flush dev {ShellQuote(intfName)} && sudo /etc/init.d/networking restart");
			}
			catch (Exception e)
			{
				_logger.Error($"Failed to apply network settings: '{e.Message}'");
				throw;
			}
		}

		/// <summary>
		///  Searches the interface definition file.
		/// </summary>
		/// <param name="intfName"> Intreface Name </param>
		/// <returns> definition file </returns>
		private string FindInterfaceDefinitionFile(string intfName)
		{
			string source;

			if (IsInterfaceDefined(InterfacesFileName, intfName, out source))
			{
				return InterfacesFileName;
			}
			else if (source != null)
			{
				var directoryName = Path.GetDirectoryName(source);
				var fileName = Path.GetFileName(source);

				if (Directory.Exists(directoryName))
				{
					foreach (var sourceFile in Directory.GetFiles(directoryName, fileName))
					{
						if (File.Exists(sourceFile) && IsInterfaceDefined(sourceFile, intfName, out var _))
						{
							return sourceFile;
						}
					}
				}
			}

			return null;
		}

		private bool IsInterfaceDefined(string path, string intfName, out string source)
		{
			source = null;
			string[] rows = File.ReadAllText(path).Split(new[] { '\r', '\n' });

			for (int i = 0; i < rows.Length; i++)
			{
				if (rows[i].TrimStart().StartsWith("source"))
				{
					source = rows[i].Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries)
						.Last()
						.TrimEnd(_intfDeletedCharacters);
				}
				else if (rows[i].TrimStart().StartsWith("iface") &&
				         rows[i].Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries)[1] == intfName)
				{
					// Returning at the first match means source covers only the lines above it. On
					// false, source holds the file's last source line.
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds one adapter per non-loopback iface line, with Id and Name set to the interface
		/// name. The last field picks the parsing: dhcp reads the live address, static scans rows
		/// up to the next iface, and any other method gets only the MAC.
		/// </summary>
		private List<NetworkAdapterInfo> ParseConfiguration(string path, out string source)
		{
			try
			{
				source = null;
				var resultAdapters = new List<NetworkAdapterInfo>();

				var content = File.ReadAllText(path);
				_logger.Info($"Content of file '{path}':{Environment.NewLine}{content}");

				var rows = content.Split('\n');
				for (int i = 0; i < rows.Length; i++)
				{
					if (rows[i].TrimStart().StartsWith("source"))
					{
						source = rows[i].Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries)
							.Last()
							.TrimEnd(_intfDeletedCharacters);
					}
					else if (rows[i].TrimStart().StartsWith("iface"))
					{
						var parts = rows[i].Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries);
						var intfName = parts[1];

						if (parts.Last().TrimEnd(_intfDeletedCharacters) == "loopback")
							continue;

						var adapter = new NetworkAdapterInfo
						{
							Id = intfName, Name = intfName,
							IPv4Properties = new IPv4AdapterProperties()
						};

						// Is DHCP
						if (parts.Last().TrimEnd(_intfDeletedCharacters) == "dhcp")
						{
							adapter.IPv4Properties.IsDhcpEnabled = true;
							adapter.IPv4Properties.UnicastAddresses = new[]
							{
								new UnicastAddressInfo
								{
									// For DHCP, the current address is read from the live
									// interface; it is null if the interface has no address.
									Address = NetHelper.GetIpAddresses(intfName).FirstOrDefault()
								}
							};
						}

						// Is Static
						if (parts.Last().TrimEnd(_intfDeletedCharacters) == "static")
						{
							adapter.IPv4Properties.UnicastAddresses = new[] { new UnicastAddressInfo() };

							// Parameters
							for (int j = i + 1; j < rows.Length; j++)
							{
								if (rows[j].TrimStart().StartsWith("iface"))
									break;

								if (rows[j].TrimStart().StartsWith("address"))
								{
									adapter.IPv4Properties.UnicastAddresses[0].Address =
										IPAddress.Parse(rows[j].Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries)
											.Last()
											.TrimEnd(_intfDeletedCharacters));
								}

								if (rows[j].TrimStart().StartsWith("netmask"))
								{
									adapter.IPv4Properties.UnicastAddresses[0].SubnetMask =
										IPAddress.Parse(rows[j].Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries)
											.Last()
											.TrimEnd(_intfDeletedCharacters));
								}

								if (rows[j].TrimStart().StartsWith("gateway"))
								{
									adapter.IPv4Properties.GatewayAddresses = new[]
									{
										IPAddress.Parse(rows[j].Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries)
											.Last()
											.TrimEnd(_intfDeletedCharacters))
									};
								}

								if (rows[j].TrimStart().StartsWith("dns-nameservers"))
								{
									var dnsRows = rows[j].TrimStart()
										.Split(_intfSplitCharacters, StringSplitOptions.RemoveEmptyEntries);

									var dnsServers = new List<IPAddress>();

									foreach (var t in dnsRows.Skip(1))
									{
										var value = t.TrimEnd(_intfDeletedCharacters);
										if (value.Length == 0) continue;
										dnsServers.Add(IPAddress.Parse(value));
									}

									if (dnsServers.Count != 0)
									{
										adapter.IPv4Properties.DnsAddresses = dnsServers.ToArray();
									}
								}

								// Skips the rows already consumed. When the inner loop breaks at
								// iface row j, i was last set to j-1, so the outer i++ lands on
								// row j.
								i = j;
							}
						}

						// Common 
						adapter.PhysicalAddress = NetHelper.GetMacAddress(intfName);

						resultAdapters.Add(adapter);
					}
				}
				return resultAdapters;
			}
			catch (Exception e)
			{
				_logger.Error($"Failed to parse network interfaces file: '{e.Message}'");
				throw;
			}
		}
	}
}
