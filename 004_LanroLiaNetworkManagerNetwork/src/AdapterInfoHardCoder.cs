/*
 * Replaces an adapter's description, and its speed when unknown, with values looked up by the
 * adapter's current description. The constructor turns the config list into a dictionary.
 * HardCodeAdapterProperties returns early when that table is empty; otherwise
 * HardCodeVirtioNetworkAdapter changes the adapter in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using NLog;
using LanroLia.Utils.Extensions;

namespace LanroLia.NetworkManager.Network
{
	internal class AdapterInfoHardCoder : IAdapterInfoHardCoder
	{
		#region dependencies

		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

		#endregion

		#region Public members

		public const string VirtioAdapterName = "Virtio network device";
		public const long VirtioSpeedHardCode = 10000000000;

		#endregion

		private Dictionary<string, NetworkAdapterNewValue> _configs;

		#region .Ctors

		public AdapterInfoHardCoder(List<NetworkAdapterHardcodeConfig> configs)
		{
			try
			{
				// A null list leaves _configs null. Duplicate or null descriptions make
				// ToDictionary throw, and the catch only logs, so _configs also stays null.
				_configs = configs?.ToDictionary(c => c.Description, c => c.NewValues);
			}
			catch
			{
				_logger.Error("AdapterInfoHardCoder: invalid parameters");
			}
		}

		#endregion

		public void HardCodeAdapterProperties(NetworkAdapterInfo adapter)
		{
			if (_configs.IsNullOrEmpty()) return;
			HardCodeVirtioNetworkAdapter(adapter);
		}

		#region Virtio network adapter

		private void HardCodeVirtioNetworkAdapter(NetworkAdapterInfo adapter)
		{
			if (_configs.ContainsKey(adapter.Description) && _configs[adapter.Description]!=null)
			{
				var newConfig = _configs[adapter.Description];

				_logger.Info($"Hardcode description for adapter '{adapter.Name}' ['{adapter.Description}'  to {newConfig.Description}");
				adapter.Description =  newConfig.Description;

				// The speed is replaced only when it is null, zero or negative. A known positive
				// speed is kept.
				if (adapter.Speed is null or <= 0)
				{
					_logger.Info($"Hardcode speed for adapter '{adapter.Name}' ({adapter.Speed})  to {VirtioSpeedHardCode}");
					adapter.Speed = newConfig.Bandwidth;
				}

			}
		}

		#endregion
	}
}
