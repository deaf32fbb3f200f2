/*
 * Contract for running one command within a given executor context and returning the command's
 * response.
 */
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.Log;

namespace LanroLia.Core.Commands
{
    internal interface ICommandExecutor
    {
        CommandResponse             ExecuteCommand(ICommand command, CommandExecutorContext ctx);
    }
}
