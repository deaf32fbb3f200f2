/*
 * Platform-neutral implementation that uses only .NET APIs. The host name comes from
 * Dns.GetHostName, and adapters come from NetworkInterface, filtered and converted by
 * NetworkHelper. Setting the host name or adapter settings throws PlatformNotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using NLog;
using LanroLia.Common.Log;
using LanroLia.NetworkManager.Network.Helpers;
using LanroLia.Utils;
using LanroLia.Utils.Linux;

namespace LanroLia.NetworkManager.Network
{
	internal sealed class NetworkConfigurationManager : INetworkConfigurationManager
	{
		public string GetHostName()
		{
			return Dns.GetHostName();
		}

		public void SetHostName(string hostName)
		{
			throw new PlatformNotSupportedException();
		}

		public List<NetworkAdapterInfo> GetNetworkAdapters()
		{
			return NetworkInterface.GetAllNetworkInterfaces()
				.Where(NetworkHelper.IsValidNetworkInterface)
				.Select(NetworkHelper.CreateAdapter)
				.ToList();
		}

		public NetworkAdapterInfo GetNetworkAdapter(string adapterId)
		{
			// Matches on the system interface Id and returns null when no valid interface has it.
			var systemNetworkAdapter = NetworkInterface.GetAllNetworkInterfaces().Where(NetworkHelper.IsValidNetworkInterface)
				.FirstOrDefault(i => i.Id == adapterId);

			if (systemNetworkAdapter != null)
			{
				return NetworkHelper.CreateAdapter(systemNetworkAdapter);
			}

			return null;
		}

		public void UpdateNetworkAdapterSettings(string adapterId, NetworkAdapterSettings settings)
		{
			throw new PlatformNotSupportedException();
		}
	}
}
