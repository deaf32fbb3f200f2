using JetBrains.Annotations;
using LanroLia.Storage.Management.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Node-scoped query with no command context, for internal use where no caller identity is
    /// available.
    /// </summary>
    internal interface IImpersonalVirtualVolumeProvider
	{
		/// <summary>
		/// This method groups the LUNs by LUN ID among all virtual volumes located 
		/// on the specified node. If the Grouping flag is false, it returns
		/// all virtual volumes on the node.
		/// </summary>
		public Task<List<StorageVirtualVolume>> GetVirtualVolumesAsync(string nodeId, bool groupByLun);
	}
}
