using System.Threading.Tasks;
using LanroLia.Storage.Management.SPDK;

namespace LanroLia.Storage.Management.Storage.Services.Spdk
{
    /// <summary>
    /// Reads and replaces the node's SPDK settings. The change method returns the settings as they
    /// stand after applying.
    /// </summary>
    public interface ISpdkService
    {
        /// <summary>
        /// Получает настройки SPDK
        /// </summary>
        public Task<SpdkSettings> GetSpdkSettingsAsync();

        /// <summary>
        /// Устанавливат настройки SPDK
        /// </summary>
        public Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings);
    }
}
