/*
 * Declares listing, creating, deleting and editing storage volumes, a volume info query, and
 * assigning users to volumes.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    public interface IStorageVolumesProvider
    {
        IEnumerable<StorageVolume> GetStorageVolumes(string nodeId);
        AsyncOperationResult CreateVolumes(CreateVolumesParams param);
        AsyncOperationResult DeleteVolume(DeleteVolumeParams param);
        /// <summary>
        /// Edit and user assignment take the node id as a separate argument, unlike create and
        /// delete, which take only a parameter object.
        /// </summary>
        AsyncOperationResult EditVolume(string nodeId, EditVolumeParams param);
        VolumesInfoModel GetVolumesInfo(GetVolumesInfoModel getVolumeInfoModel);
        AsyncOperationResult AssignUserToVolume(string nodeId, AssignUserToVolumeParams param);
    }
}
