using System.Threading.Tasks;
using Spdk.Client.CommandExecutor.Bash;

namespace CommandExecutor
{
    /// <summary>
    /// Runs a command on the host without blocking the caller; the result is the one the
    /// synchronous executors of this library return.
    /// </summary>
    public interface ICommandExecutor
    {
        Task<Spdk.Client.CommandExecutor.CommandResult> ExecuteAsync(CommandDescriptor commandDescriptor);
    }

    public class CommandDescriptor : Spdk.Client.CommandExecutor.CommandDescriptor
    {
    }
}

namespace CommandExecutor.Bash
{
    /// <summary>
    /// Runs the command with local bash through this library's BashCommandExecutor.
    /// </summary>
    public class BashCommandExecutorAdapter : ICommandExecutor
    {
        private readonly BashCommandExecutor _bashCommandExecutor = new BashCommandExecutor();

        public Task<Spdk.Client.CommandExecutor.CommandResult> ExecuteAsync(CommandDescriptor commandDescriptor)
        {
            return Task.Run(() => _bashCommandExecutor.Execute(commandDescriptor));
        }
    }
}
