using System.Threading.Tasks;
using LanroLia.Storage.Management.SPDK.Models;
using LanroLia.Storage.Management.SPDK.ControlAgent;
using LanroLia.Storage.Management.Storage.Policies;
using LanroLia.Storage.Management.DataCache;
using LanroLia.Storage.Management.Commands.Physical;
using LanroLia.Storage.Management.Commands.Ha;
using LanroLia.Storage.Management.Storage.Services.VirtualVolumes;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Storage.Management.Storage.Services.Subsystems;
using LanroLia.Storage.Management.Storage.Services.Bdevs;
using LanroLia.Storage.Management.Storage.Services.Physical;
using LanroLia.Storage.Management.Storage.Services.Pools;
using LanroLia.Storage.Management.Storage.Services.Volumes;
using LanroLia.Storage.Management.Commands.Spdk;

namespace LanroLia.Storage.Management.SPDK.Synchronization
{
	/// <summary>
	/// Brings the given HA virtual volume into line with its actual state; one call covers one
	/// volume.
	/// </summary>
	internal interface ISyncResolver
	{
		/// <summary>
		/// The task completes only after that one volume has been reconciled.
		/// </summary>
		public Task SynchronizeAsync(SpdkHaVirtualVolume virtualVolume);
	}
}
