/*
 * Chooses the command executor from the NvmfTarget:NVMFTargetClient configuration section: an SSH
 * executor when the configured type is Ssh, otherwise a local Bash executor.
 */
using Microsoft.Extensions.Configuration;
using Spdk.Client.CommandExecutor.Bash;
using Spdk.Client.CommandExecutor.Ssh;
using Spdk.Client.Interfaces;
using Spdk.Client.Models;

namespace Spdk.Client.CommandExecutor;

public class CommandExecutorFactory
{
    private const string ConfigSection = "NvmfTarget:NVMFTargetClient";
    private readonly IConfigurationRoot _configuration;

    public CommandExecutorFactory(IConfigurationRoot configuration)
    {
        _configuration = configuration;
    }

    public ICommandExecutor Create()
    {
        // A missing section, a missing type or any type other than Ssh falls through to Bash.
        // Missing SSH fields reach the SSH executor as null.
        var settings = _configuration.GetSection(ConfigSection).Get<NvmfTargeClientSettings>();
        if (settings?.CommandExecutorSettings?.Type == CommandExecuteTypeEnum.Ssh)
            return new SshCommandExecutor(settings?.CommandExecutorSettings?.SshData?.Ip,
                settings?.CommandExecutorSettings?.SshData?.Username,
                settings?.CommandExecutorSettings?.SshData?.Password);
        return new BashCommandExecutor();
    }
}
