/*
 * Holds the command executor a SpdkClient runs its scripts through. It is built from configuration
 * by CommandExecutorFactory, or passed in directly.
 */
using Microsoft.Extensions.Configuration;
using Spdk.Client.CommandExecutor;
using Spdk.Client.Interfaces;

namespace Spdk.Client;

public class ClientSettings
{
    public readonly ICommandExecutor CommandExecutor;

    public ClientSettings(IConfigurationRoot configuration)
    {
        CommandExecutor = new CommandExecutorFactory(configuration).Create();
    }

    public ClientSettings(ICommandExecutor commandExecutor)
    {
        CommandExecutor = commandExecutor;
    }
}
