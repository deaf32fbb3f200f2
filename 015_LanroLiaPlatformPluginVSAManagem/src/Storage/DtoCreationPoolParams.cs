using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// Parameters for creating one pool. The nullable sizes and ClearMethod mean the value was not
    /// given.
    /// </summary>
    public class DtoCreationPoolParams : DtoBase
    {
        public string NodeId { get; set; }

        /// <summary>
        /// Тип создаваемого пула.
        /// </summary>
        public DtoPoolType PoolType { get; set; }

        /// <summary>
        /// Количество
        /// </summary>
        public int NumberOfGroups { get; set; }

        /// <summary>
        /// Список идентификаторов подключенных дисков
        /// </summary>
        public List<string> DisksId { get; set; }

        /// <summary>
        /// Список идентификаторов подключенных дисков для резервирования в пуле
        /// </summary>
        public List<string> HotSpareDisks { get; set; }

        /// <summary>
        /// Гранулярность пула.
        /// </summary>
        public long ChunkSizeBytes { get; set; }

        /// <summary>
        /// Признак подтвверждения на cоздание пула без <see cref="HotSpareDisks"/>.
        /// На данный момент применимо только если <see cref="PoolType"/> - DtoPoolType.Raid5.
        /// </summary>
        public bool CreateWithoutHotSpareDisks { get; set; }

        /// <summary>
        /// Указывает размер полосы на записи для уровня RAID 0/5 в килобайтах.
        /// Не указывается при создании пула с типом Simple.
        /// </summary>
        public long? StripSizeKb { get; set; }

        /// <summary>
        /// Размер кластера на уровне файловой системы.
        /// </summary>
        public long? ClusterSizeBytes { get; set; }

        /// <summary>
        /// Метод очистки.
        /// </summary>
        public DtoClearMethod? ClearMethod { get; set; }
    }
}
