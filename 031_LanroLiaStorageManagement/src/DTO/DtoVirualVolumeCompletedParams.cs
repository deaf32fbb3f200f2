namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Completed export parameters (also could be used for Import)
    /// </summary>
    public class DtoVirualVolumeCompletedParams
    {
        /// <summary>
        /// Volume name
        /// </summary>
        public string VolumeName { get; set; } = string.Empty;

        /// <summary>
        /// Volume target
        /// </summary>
        public string VolumeTarget { get; set; } = string.Empty;

        /// <summary>
        /// Node id
        /// </summary>
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// Export/Import process result
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// When true, this asks for the volume to be deleted as part of completion. It is
        /// independent of IsSuccess.
        /// </summary>
        public bool DeleteVolume { get; set; }

        /// <summary>
        /// An explicit parameterless constructor keeps the type constructible by deserializers and
        /// object initializers.
        /// </summary>
        public DtoVirualVolumeCompletedParams() { }
    }
}
