using Spdk.Client.CommandExecutor;

namespace Spdk.Client.Interfaces
{
    /// <summary>
    /// Provides a method for executing bash commands.
    /// </summary>
    public interface ICommandExecutor
    {
        /// <summary>
        /// Execute a bash command.
        /// </summary>
        CommandResult Execute(CommandDescriptor commandDescriptor);
    }
}
