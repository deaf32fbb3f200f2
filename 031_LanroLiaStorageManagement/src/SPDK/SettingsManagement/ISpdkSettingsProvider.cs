/*
 * Declares asynchronous reading and changing of SpdkSettings, where the change returns an
 * SpdkSettings value.
 */
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK.SettingsManagement
{
    interface ISpdkSettingsProvider
    {
        Task<SpdkSettings> GetSettingsAsync();

        Task<SpdkSettings> ChangeSettingsAsync(SpdkSettings settings);
    }
}
