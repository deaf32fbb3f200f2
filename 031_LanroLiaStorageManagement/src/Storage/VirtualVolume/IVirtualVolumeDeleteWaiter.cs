using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Utils;
using LanroLia.Common.DTO;

namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Ожидает удаления устройства с партнероской стороны.
    /// </summary>
    public interface IVirtualVolumeDeleteWaiter
    {
        /// <summary>
        /// Подключается к виртуальным устройствам партнеров.
        /// И ждет, когда у них завершится операция удаления лунов.
        /// Перед удалением устройства.
        /// </summary>
        /// <param name="initialNodeId">Идентификатор узла, запросившего удаление устройства.</param>
        /// <param name="disk">Устройство.</param>
        /// <param name="context">Контекст выполнения операции.</param>
        public Task WaitPartnersRemoveLun(
            string initialNodeId,
            VirtualDisk disk,
            ICommandContext context);
    }
}
