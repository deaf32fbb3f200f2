using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.NetworkManagement.RDMA;

namespace LanroLia.Storage.Management.NetworkManagement
{
    /// <summary>
    /// Менеджер сетевых компонентов.
    /// Предназначен для управления сетевыми компонентами локального узла.
    /// </summary>
    public interface ILocalNetworkManager
    {
        #region Network adapters

        /// <summary>
        /// Получить список network адаптеров.
        /// </summary>
        /// <returns>Список адаптеров.</returns>
        IEnumerable<DtoNetworkAdapter> GetAdapters();

        Task<IEnumerable<RdmaSupportInfo>> GetRdmaSupportAsync();

        /// <summary>
        /// Изменить enabled состояние network адаптера.
        /// </summary>
        /// <param name="adapterId">Идентификатор адаптера.</param>
        /// <param name="settings">Настройки.</param>
        /// <returns>Измененный network адаптер.</returns>
        DtoNetworkAdapter ChangeAdapterSettings(string adapterId, DtoNetworkAdapterSettings settings);

        #endregion

    }
    /// <summary>
    /// Adds calls that take a node id, which can be answered by a remote node rather than only the
    /// local one.
    /// </summary>
    public interface INetworkManager : ILocalNetworkManager
    {
        Task<IEnumerable<DtoNetworkAdapter>> GetAdaptersAsync(string nodeId);

        Task<IEnumerable<RdmaSupportInfo>> GetRdmaSupportAsync(string nodeId);

    }
}
