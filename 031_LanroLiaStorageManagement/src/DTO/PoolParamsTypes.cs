/*
 * Parameter holders for creating and editing pools and for creating and looking up volumes. The
 * collection members start as empty lists, except DtoGetVolumesInfo.Volumes, which starts null.
 */
namespace LanroLia.Storage.Management.DTO
{
    public class CreationPoolsParams
    {
        public List<CreationPoolParams> Pools { get; set; } = new List<CreationPoolParams>();
    }

    /// <summary>
    /// Adds no members to CreationPoolParams, and the editing subclass below adds none to
    /// EditingPoolParams.
    /// </summary>
    public class ExtendedCreationPoolParams : CreationPoolParams
    {
    }

    public class ExtendedEditingPoolParams : EditingPoolParams
    {
    }

    public class DtoGetVolumesInfo
    {
        public List<DtoGetVolumeInfoParam> Volumes { get; set; }
    }

    public class CreateStorageVolumesParams
    {
        public List<CreateStorageVolumesItem> Volumes { get; set; } = new List<CreateStorageVolumesItem>();
    }

    public class CreateStorageVolumesItem
    {
        public string NodeId { get; set; }
        /// <summary>
        /// PoolId and VolumeName start as empty strings, while NodeId starts null.
        /// </summary>
        public string PoolId { get; set; } = string.Empty;
        public string VolumeName { get; set; } = string.Empty;
        public long VolumeSizeBytes { get; set; }
        public VolumeType VolumeType { get; set; }
    }
}
