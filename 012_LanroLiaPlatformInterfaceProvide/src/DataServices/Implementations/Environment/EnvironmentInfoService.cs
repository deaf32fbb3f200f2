/*
 * Builds the environment description for this management console node. Version, build and
 * hypervisor come from the host settings, and the state comes from the zero-day wizard settings
 * and the reboot flag. The node id comes from an OS-specific provider. The constructor picks that
 * provider once through NodeGuidProviderFactory, so every id lookup in one service instance uses
 * the same Linux or Windows implementation. GetNodeId and the NodeId of GetEnvironmentInfo share
 * that path.
 */
using System.IO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Utils;

using System.Runtime.InteropServices;

using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Environment
{
    public class EnvironmentInfoService : IEnvironmentInfoService
    {
        IHostManagementServiceProvider _hostManagementService;
        private readonly IVSAHostManagementServiceProvider _vsaHostManagementServiceProvider;
        private readonly ILocalNodeGuidProvider _nodeGuidProvider;
        private readonly IVCenterPluginService _vcenterPluginService;

        public EnvironmentInfoService(
            IHostManagementServiceProvider hostManagementService,
            IVCenterPluginService vcenterPluginService,
            IVSAHostManagementServiceProvider vsaHostManagementServiceProvider)
        {
            _hostManagementService = hostManagementService;
            _vcenterPluginService = vcenterPluginService;
            _vsaHostManagementServiceProvider = vsaHostManagementServiceProvider;
            // Not injected: the id provider is chosen from the running OS at construction time.
            _nodeGuidProvider = new NodeGuidProviderFactory().Create();
        }


        public EnvironmentInfo GetEnvironmentInfo(bool isHttps)
        {
            var serviceHostSettings = _hostManagementService.GetServiceHostSettings(false);

            var port = GetServicePort(isHttps);

            var name = "Management Console";

            // Name and Title carry the same fixed text and Description is always empty. The port
            // comes from GetServicePort, which returns 443 for either value of isHttps.
            var descr = new EnvironmentInfo()
            {
                NodeId = GetUid(),
                Name = name,
                Title = "Management Console",
                Version = serviceHostSettings.Version,
                Build = serviceHostSettings.Build,
                BuildDate = serviceHostSettings.BuildDate,
                Hypervisor = serviceHostSettings.HypervisorType,
                Description = String.Empty,
                Port = port,
                State = GetServiceState(),
                VCenterPluginSetupEndpoint = _vcenterPluginService.TryGetPluginInfoFast().PluginSetupEndpoint
            };

            return descr;
        }
        
        public string GetNodeId()
        {
            return GetUid();
        }

        private ServiceState GetServiceState()
        {
            // Configuration is checked first, so an unconfigured node reports NotConfigured even
            // if a reboot is pending. The reboot flag is only queried once setup is done.
            if (!IsServiceConfigured())
                return ServiceState.NotConfigured;
            
            var needReboot = _vsaHostManagementServiceProvider.GetNeedRebootLocalNode();
            
            return needReboot ? ServiceState.RebootRequired : ServiceState.Ok;
        }

        private string GetUid()
        {
            return _nodeGuidProvider.GetUid();
        }
        
        private bool IsServiceConfigured()
        {
            var settings = Singleton<ZeroDayWizardService>.Instance.GetZeroDayWizardSettings();

            // The node counts as configured once the wizard settings no longer ask for the
            // zero-day wizard to run.
            return !settings.RunZeroDayWizard;
        }

        private int GetServicePort(bool isHttps)
        {
            return 443;
        }
    }

    internal interface ILocalNodeGuidProvider
    {
        string GetUid();
    }

    /// <summary>
    /// The node id of the setting Storage:NodeId (as the storage library takes it), else read from the machine uuid
    /// file on every call, with no caching.
    /// </summary>
    internal class LinuxLocalNodeGuidProvider : ILocalNodeGuidProvider
    {
        private NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();
        private const string MachineUuidFilename = "/etc/miverel/machine.uuid";
        public string GetUid()
        {
            // A null Platform makes configured null, which falls through to reading the file.
            var configured = VSAManagmentRestProvider.Platform?.Parameters.AppConfig["Storage:NodeId"];
            if (!string.IsNullOrEmpty(configured))
                return configured;
            _logger.Info("Read file /etc/miverel/machine.uuid, get uuid for storage appliance");
            // Only the first line of the file is used, with surrounding whitespace trimmed. A
            // missing file makes ReadLines throw, and an empty one makes First throw
            // InvalidOperationException.
            var uid = File.ReadLines(MachineUuidFilename).First().Trim();
            return uid;

        }
    }

    internal class WindowsLocalNodeGuidProvider : ILocalNodeGuidProvider
    {
        public string GetUid()
        {
            return GuidHelper.GetGuid("local").ToString();
        }
    }
    
    internal class NodeGuidProviderFactory
    {
        public ILocalNodeGuidProvider Create()
        {
            // Every non-Linux OS, not only Windows, gets the Windows provider.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                return new LinuxLocalNodeGuidProvider();
            }
            else
            {
                return new WindowsLocalNodeGuidProvider();
            }
        }
    }
}
