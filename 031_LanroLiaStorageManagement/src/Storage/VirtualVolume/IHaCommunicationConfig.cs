using System.Collections.Generic;

namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Интерфейс, описывающий конфигурацию HA-каналов для партнеров.
    /// </summary>
    public interface IHaCommunicationConfig
    {
        /// <summary>
        /// Id узла для которого применяются настройки
        /// </summary>
        public string NodeId { get; }

        /// <summary>
        /// Настройки каналов
        /// </summary>
        public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; }
    }
}
