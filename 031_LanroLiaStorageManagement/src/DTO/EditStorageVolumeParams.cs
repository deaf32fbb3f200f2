namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Parameters to edit volume properties (volume size)
    /// </summary>
    public class EditStorageVolumeParams
    {
        /// <summary>
        /// Volume id
        /// </summary>
        public string VolumeId { get; set; } = string.Empty;

        /// <summary>
        /// New volume size in bytes
        /// </summary>
        public long NewSizeBytes { get; set; }
    }
}
