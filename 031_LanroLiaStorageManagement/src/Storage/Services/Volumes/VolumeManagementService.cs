/*
 * Sends storage volume requests to the appliance named by a node id, where an empty id means the
 * local appliance. The info query groups the requested volumes by node and makes one appliance
 * call per node. It fails the whole request if any asked-for volume is missing. Batch creation and
 * batch deletion run volumes in request order through ExecuteCommandAsync and stop at the first
 * failed result. Volumes already handled before a failure are not undone.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Storage.Services.Interfaces;

namespace LanroLia.Storage.Management.Storage.Services.Volumes
{
    /// <summary>
    /// Storage volume requests, each run on the appliance its node id names (the local one when empty).
    /// </summary>
    public class VolumeManagementService : BaseManagmentService, IVolumeManagementService
    {
        public VolumeManagementService(IApplianceProvider applianceProvider) : base(applianceProvider)
        {
        }

        /// <summary>
        /// The volumes asked for, each from its node; an unknown node or volume is an invalid argument.
        /// </summary>
        public async Task<DtoVolumesInfo> GetVolumesInfoAsync(DtoGetVolumesInfo getVolumesInfo, ICommandContext context)
        {
            var info = new DtoVolumesInfo();
            // Grouping by NodeId gives one appliance call per node, each with all of that node's
            // volume ids.
            foreach (IGrouping<string, DtoGetVolumeInfoParam> node in getVolumesInfo.Volumes.GroupBy(v => v.NodeId))
            {
                // An unknown node throws ArgumentException.
                IStorageAppliance appliance = Appliance(node.Key);
                List<DtoVolumeDetails> volumes = await appliance.GetStorageVolumeInfoAsync(node.Select(v => v.VolumeId).ToArray(), context);
                // Every requested id must appear in the returned details, otherwise the whole call
                // throws and earlier results are dropped. For example, if ids 1 and 2 are asked of
                // node A and only 1 comes back, it throws.
                if (node.Any(v => !volumes.Any(d => d.VolumeId == v.VolumeId)))
                    throw new ArgumentException(Error.ERR_MSG_VOLUME_NOT_FOUND);
                info.Volumes.AddRange(volumes);
            }
            return info;
        }

        public Task<List<StorageVolume>> GetStorageVolumesAsync(string nodeId, ICommandContext context)
        {
            // Throws for an unknown node.
            return Appliance(nodeId).GetStorageVolumesAsync(context);
        }

        /// <summary>
        /// Creates the volumes one by one; the first that fails stops the rest.
        /// </summary>
        public async Task<DtoOperationResult> CreateStorageVolumeAsync(string nodeId, CreateStorageVolumesParams createStorageVolumesParams, ICommandContext cmdContext)
        {
            // Starts as a failure, so an empty Volumes list returns volume-not-found.
            var result = new DtoOperationResult(false, Error.ERR_MSG_VOLUME_NOT_FOUND);
            foreach (CreateStorageVolumesItem volume in createStorageVolumesParams.Volumes)
            {
                // A volume's own node id overrides the request's id; a null one falls back to it.
                string volumeNodeId = volume.NodeId ?? nodeId;
                // int.Parse runs inside the lambda, so a non-numeric PoolId becomes a failed
                // result instead of escaping.
                result = await ExecuteCommandAsync(volumeNodeId, () => GetApplianceById(volumeNodeId).CreateStorageVolumeAsync(new CreateStorageVolumeParams
                {
                    VolName = volume.VolumeName, Size = volume.VolumeSizeBytes.ToString(), VolumeType = volume.VolumeType, PoolId = int.Parse(volume.PoolId)
                }, cmdContext), cmdContext);
                // Returns this failed result; volumes created earlier remain.
                if (!result.Successfully)
                    break;
            }
            return result;
        }

        public Task<DtoOperationResult> EditStorageVolumeAsync(string nodeId, EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext)
        {
            return ExecuteCommandAsync(nodeId, () => GetApplianceById(nodeId).EditStorageVolumeAsync(editStorageVolumeParams, cmdContext), cmdContext);
        }

        /// <summary>
        /// Deletes the volume, or each of the request's volumes on its node; the first that fails stops the rest.
        /// </summary>
        public async Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext)
        {
            // A null or empty Volumes list deletes the single volume that the request itself
            // describes.
            if (deleteStorageVolumeParams.Volumes?.Any() != true)
                return await ExecuteCommandAsync(deleteStorageVolumeParams.NodeId,
                    () => GetApplianceById(deleteStorageVolumeParams.NodeId).DeleteStorageVolumeAsync(deleteStorageVolumeParams, cmdContext), cmdContext);
            // The loop below runs at least once, so this null is always replaced.
            DtoOperationResult result = null;
            foreach (var volume in deleteStorageVolumeParams.Volumes)
            {
                // VolumeId is preferred and Id is the fallback. Parsing happens inside the lambda,
                // so a bad id gives a failed result.
                result = await ExecuteCommandAsync(volume.NodeId, () => GetApplianceById(volume.NodeId).DeleteStorageVolumeAsync(
                    new DeleteStorageVolumeParams { NodeId = volume.NodeId, VolumeId = int.Parse(volume.VolumeId ?? volume.Id) }, cmdContext), cmdContext);
                // Stops at the first failure; earlier deletions stand.
                if (!result.Successfully)
                    break;
            }
            return result;
        }
    }
}
