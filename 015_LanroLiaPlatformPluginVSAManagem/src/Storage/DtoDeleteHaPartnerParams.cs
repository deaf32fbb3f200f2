using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// Force defaults to false. PartnerTargetNames refers to the disk given by DiskId.
    /// </summary>
    public class DtoDeleteHaPartnerParams
    {
        public bool Force { get; set; } = false;
        public bool RemoveData { get; set; }
        /// <summary>
        /// Идентиыикаторы партнеров для дискового объекта <see cref="DiskId"/> для которых нужно удалить данные.
        /// </summary>
        public string[] PartnerTargetNames { get; set; } = Array.Empty<string>();
        /// <summary>
        /// Идентификтаор объекта на котором уже нет HA партнеров.
        /// </summary>
        public string DiskId { get; set; } = string.Empty;
    }
}
