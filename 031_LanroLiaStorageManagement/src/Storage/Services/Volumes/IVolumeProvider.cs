using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Storage.Services.Volumes
{
    /// <summary>
    /// Entry point for volume data across all nodes; the request selects the object types and the
    /// refresh rate.
    /// </summary>
    public interface IVolumeProvider
    {
        /// <summary>
        /// Processes the incoming command and informs the Storage Services of the IPhysicalStorageProvider role
        /// about updating the state of the storage objects. Using <see cref="DtoGetVolumesInfo"/>
        /// you can configure which type of objects you need, and control the received data refresh rate.
        /// </summary>
        public Task<DtoVolumesInfo> GetVolumesInfoAsync(DtoGetVolumesInfo getVolumesInfo, ICommandContext context);

        /// <summary>
        /// Single-node legacy query; it bypasses the delegation that GetVolumesInfoAsync provides.
        /// </summary>
        [System.Obsolete("This method contradicts the principle of delegating responsibilities and only approaches the data on one node. Use GetVolumesInfoAsync instead.")]
        public Task<List<StorageVolume>> GetStorageVolumesAsync(string nodeId, ICommandContext context);
    }
}
