using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// Despite the file name, this is the create request for a single volume. NodeId has no default
    /// and may be null.
    /// </summary>
    public class DtoCreateVolumeParams : DtoBase
    {
        /// <summary>
        /// Идентификатор ноды.
        /// </summary>
        public string NodeId { get; set; }

        /// <summary>
        /// Пул для создания.
        /// </summary>
        public string PoolId { get; set; } = string.Empty;

        /// <summary>
        /// Имя создаваемого объекта(без учета префикса Minion),
        /// </summary>
        public string VolumeName { get; set; } = string.Empty;

        /// <summary>
        /// Размер создаваемого стораджа в байтах.
        /// </summary>
        public long VolumeSizeBytes { get; set; }

        /// <summary>
        /// Тип создаваемого стораджа.
        /// </summary>
        public DtoVolumeType VolumeType { get; set; }
    }
}
