using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using JetBrains.Annotations;

using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Storage.Services.VirtualVolumes
{
	/// <summary>
	/// Single-node virtual-volume query, kept only for older callers; new code should use
	/// GetVolumesInfoAsync.
	/// </summary>
	public interface IVirtualVolumeProvider
	{
		/// <summary>
		/// Handles the volume information request by retrieving the information
		/// about volumes located on the specified node.
		/// </summary>
		/// <remarks>
		/// When <paramref name="groupByLun"/> is <c>true</c>, multiple
		/// <see cref="StorageVirtualVolume"/> cells representing different paths
		/// to the same underlying LUN (for example, SCSI and SCST/NVMe-oF on the
		/// same node) are collapsed into a single representative cell that merges
		/// their path lists and Partners into the representative's ID list. The
		/// <c>uniqueLunId</c> key (first cell's <see cref="StorageVirtualVolume.UniqueLunId"/>)
		/// remains stable for LUNs that already existed in the previous data
		/// generation; LUNs that first appear in this generation receive a
		/// fallback key derived from the representative.
		/// </remarks>
		[Obsolete("This method contradicts the principle of delegating responsibilities and only approaches the data on one node. Use GetVolumesInfoAsync instead.")]
		public Task<List<StorageVirtualVolume>> GetVirtualVolumesAsync(
			string nodeId, bool groupByLun, ICommandContext context);
	}
}
