/*
 * Picks the environment info implementation once, at construction. It uses a stub service when the
 * platform parameters contain InterfaceProviderStub, and otherwise the real EnvironmentInfoService
 * built from the injected providers. GetEnvironmentInfo and the Environment property both go to
 * that single instance, so changing the parameter later has no effect on an existing provider.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.StubDataServices;

using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Environment
{
    internal class EnvironmentInfoServiceProvider : IEnvironmentInfoServiceProvider
    {
        private IEnvironmentInfoService _environmentService;

        public EnvironmentInfoServiceProvider(IHostManagementServiceProvider hostManagementService, IVCenterPluginService vcenterPluginService, IVSAHostManagementServiceProvider vsaHostManagementServiceProvider)
        {
            _environmentService = GetEnvironmentInfoServiceInstance(hostManagementService, vcenterPluginService, vsaHostManagementServiceProvider);
        }

        public EnvironmentInfo GetEnvironmentInfo(bool isHttps)
        {
            return _environmentService.GetEnvironmentInfo(isHttps);
        }

        public IEnvironmentInfoService Environment => _environmentService;

        private IEnvironmentInfoService GetEnvironmentInfoServiceInstance(
            IHostManagementServiceProvider hostManagementService,
            IVCenterPluginService vcenterPluginService,
            IVSAHostManagementServiceProvider vsaHostManagementServiceProvider)
        {
            // Platform is dereferenced without a null check, so it must be set before this
            // provider is constructed. In stub mode the injected providers are not used at all.
            return VSAManagmentRestProvider.Platform.Parameters.Exists("InterfaceProviderStub")
                ? new StubEnvironmentInfoService()
                : new EnvironmentInfoService(hostManagementService, vcenterPluginService, vsaHostManagementServiceProvider);
        }
    }    
}
