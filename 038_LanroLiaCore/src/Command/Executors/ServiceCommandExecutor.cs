using System;
using System.Threading;
using LanroLia.Common.Command;
using LanroLia.Common.Task;
using LanroLia.Core.Commands;
using LanroLia.Core.Tasks;
using LanroLia.Utils;

namespace LanroLia.Core.Command.Executors
{
    /// <summary>
    /// Runs a command function at once or as a task of the platform's task manager.
    /// </summary>
    public static class ServiceCommandExecutor
    {
        /// <summary>
        /// Runs the function now; an exception becomes a failed response carrying a failed operation result.
        /// </summary>
        public static CommandResponse ExecuteFunction(Func<ICommandExecutionContext, CommandResponse> func, ICommand command)
        {
            try
            {
                return func(new CommandExecutorContext(command?.Parameters?.Metadata, CancellationToken.None, null));
            }
            catch (Exception ex)
            {
                return CommandResponse.CreateFailResponseWithOperationResult(ex);
            }
        }

        /// <summary>
        /// Starts the function as a task and returns it; its response becomes the task's result.
        /// </summary>
        public static IAsyncTask ExecuteTask(Func<ICommandExecutionContext, CommandResponse> func, string commandName, TaskType taskType,
            string description = null, ICommandMetadata metadata = null)
        {
            return Singleton<TaskManager>.Instance.CreateTask(new TaskCreationParams
            {
                TaskName = commandName,
                TaskDescription = description,
                TaskType = taskType,
                Metadata = metadata
            }, func);
        }
    }
}
