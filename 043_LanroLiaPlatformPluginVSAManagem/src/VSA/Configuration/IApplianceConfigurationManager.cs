/*
 * Exports the appliance configuration as a DtoStorageConfiguration and imports one back.
 */
using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using System.Threading.Tasks;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Configuration
{
    public interface IApplianceConfigurationManager
    {
        Task<DtoStorageConfiguration> GetApplianceConfiguration(ICommandContext commandContext);
        /// <summary>
        /// Export is asynchronous, but import returns its DtoApplainceConfigurationResponse
        /// synchronously.
        /// </summary>
        DtoApplainceConfigurationResponse ImportApplianceConfiguration(DtoStorageConfiguration configuration, ICommandContext commandContext);
    }
}
