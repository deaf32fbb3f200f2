using LanroLia.Storage.Management.SPDK.CommandExecutor.Bash;
using LanroLia.Storage.Management.SPDK.CommandExecutor.Http;
using LanroLia.Storage.Management.SPDK.CommandExecutor.Ssh;
using Microsoft.Extensions.Configuration;
using Spdk.Client.Interfaces;
using Spdk.Client.Models;

namespace LanroLia.Storage.Management.SPDK.SpdkFactory
{
    /// <summary>
    /// Builds the SPDK management from the "NvmfTarget" section: the command executor
    /// (CommandExecutor:Type local, ssh with CommandExecutor:ssh {Ip, user, Password}, or http with
    /// CommandExecutor:Url), the service (Service {ScriptsPath, ServicePath, AllocateMemoryInMb}) and
    /// the settings file (SettingsPath).
    /// </summary>
    internal class SpdkNvmfManagementFactory : ISpdkNvmfManagementFactory
    {
        public const string ConfigSection = "NvmfTarget";
        public const string DefaultSettingsPath = "/opt/miverel/miverel-nvmf-target/miverel-nvmf-target.conf";

        private readonly IConfigurationRoot _configuration;

        public SpdkNvmfManagementFactory(IConfigurationRoot configuration)
        {
            _configuration = configuration;
        }

        public string SettingsPath => _configuration?[ConfigSection + ":SettingsPath"] ?? DefaultSettingsPath;

        /// <summary>
        /// nodeId is the appliance the target belongs to; it picks that node's HA channels.
        /// </summary>
        public SpdkNvmfManagement Create(string nodeId)
        {
            var serviceParams = _configuration?.GetSection(ConfigSection + ":Service").Get<ServiceInitParams>() ?? new ServiceInitParams();
            return new SpdkNvmfManagement(CreateCommandExecutor(), serviceParams, SettingsPath, nodeId);
        }

        ISpdkNvmfManagement ISpdkNvmfManagementFactory.Create() => Create(null);

        private ICommandExecutor CreateCommandExecutor()
        {
            var settings = _configuration?.GetSection(ConfigSection + ":CommandExecutor");
            var type = settings?.GetValue<CommandExecuteTypeEnum?>("Type") ?? CommandExecuteTypeEnum.Local;
            switch (type)
            {
                case CommandExecuteTypeEnum.Ssh:
                    var ssh = settings.GetSection("ssh").Get<SshData>();
                    return new SshCommandExecutor(ssh?.Ip, ssh?.Username, ssh?.Password);
                case CommandExecuteTypeEnum.Http:
                    return new RequestExecutor(new Uri(settings["Url"]));
                default:
                    return new BashCommandExecutorAdapter();
            }
        }
    }
}
