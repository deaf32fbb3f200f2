/*
 * A snapshot of one adapter for callers: its setters are internal, except IsSlave and Master,
 * which any code may set.
 */
using System.Net.NetworkInformation;

namespace LanroLia.NetworkManager.Network
{
	public sealed class NetworkAdapterInfo
	{
		public string Id { get; internal set; }

		public string Name { get; internal set; }

		public string Description { get; internal set; }

		public NetworkAdapterStatus Status { get; internal set; }

		public CableStateStatus CableState { get; internal set; }

		/// <summary>
		/// Derived from Status: true only for Up, so every other status counts as disabled.
		/// </summary>
		public bool IsEnabled => Status == NetworkAdapterStatus.Up;

		public bool Autoconnect { get; internal set; }

		public int? Mtu { get; internal set; }

		/// <summary>
		/// AdapterInfoHardCoder treats a null or non-positive value as unknown and overwrites it.
		/// </summary>
		public long? Speed { get; internal set; }

		public PhysicalAddress PhysicalAddress { get; internal set; }

		public IPv4AdapterProperties IPv4Properties { get; internal set; }

		public AdvancedAdapterProperties AdvancedProperties { get; internal set; }

		public bool IsSlave { get; set; }

		public string Master { get; set; }
	}
}
