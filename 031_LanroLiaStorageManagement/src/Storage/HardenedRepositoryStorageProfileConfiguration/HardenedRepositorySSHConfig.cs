using Microsoft.Extensions.Configuration;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Extensions;

namespace LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration
{
    /// <summary>
    /// The ports a hardened repository opens: the management port and the data transfer port range, from the
    /// "HardenedRepositorySSH" section of the configuration.
    /// </summary>
    internal class HardenedRepositorySSHConfig
    {
        public HardenedRepositorySSHConfig(IConfigurationRoot configurationRoot)
        {
            IConfigurationSection section = configurationRoot.GetSection("HardenedRepositorySSH");
            ManagementPort = section.GetValue("ManagementPort", 6162);
            DataTransferPortRange = new PortRange
            {
                From = section.GetValue("DataTransferPortRange:From", 2500),
                To = section.GetValue("DataTransferPortRange:To", 3300)
            };
        }

        public int ManagementPort { get; }

        public PortRange DataTransferPortRange { get; }

        public class PortRange
        {
            public int From { get; set; }
            public int To { get; set; }
        }
    }

    /// <summary>
    /// Runs the added steps in order and stops at the first that fails; the result combines those run.
    /// </summary>
    internal class CommandsHandler
    {
        private readonly List<Func<DtoOperationResult>> _commands = new List<Func<DtoOperationResult>>();

        public void Add(Func<DtoOperationResult> command) => _commands.Add(command);

        public DtoOperationResult Run()
        {
            DtoOperationResult result = null;
            foreach (Func<DtoOperationResult> command in _commands)
            {
                DtoOperationResult step = command();
                result = result == null ? step : result.CombineResults(step);
                if (!step.Successfully)
                    break;
            }
            return result ?? new DtoOperationResult(true, string.Empty);
        }
    }
}
