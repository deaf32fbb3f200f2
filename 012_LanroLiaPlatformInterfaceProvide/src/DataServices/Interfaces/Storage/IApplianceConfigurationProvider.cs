/*
 * Declares reading the appliance configuration and importing one, with the import returning a
 * response model.
 */
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage
{
    public interface IApplianceConfigurationProvider
    {
        ApplianceConfigurationModel GetConfiguration();
        ApplainceConfigurationResponseModel ImportConfiguration(ApplianceConfigurationModel configuration);
    }
}
