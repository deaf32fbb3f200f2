/*
 * Task service that forwards task lookups straight to the injected task manager and runs a
 * delegate as a named command. ExecuteTask wraps the name and parameters in a ServiceCommand with
 * no data payload, hands the delegate and command to ServiceCommandExecutor, and returns its
 * response unchanged.
 */
using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.Task;
using LanroLia.Core.Command.Executors;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.Platform;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.CoreServices
{
    class TaskService : ITaskService
    {
        private readonly ITaskManager _taskManager;
        public TaskService(ITaskManager taskManager)
        {
            _taskManager = taskManager;
        }

        public IAsyncTask GetTask(string taskId)
        {
            return _taskManager.GetTask(taskId);
        }

        public IEnumerable<IAsyncTask> GetTasks()
        {
            return _taskManager.GetTasks();
        }

        public CommandResponse ExecuteTask(Func<ICommandExecutionContext, CommandResponse> func, string commandName, ICommandParameters parameters = null)
        {
            // Data stays null here, so only the name and parameters reach the executor.
            ICommand command = new ServiceCommand(commandName, null, parameters);
            var result = ServiceCommandExecutor.ExecuteFunction(func, command);
            
            return result;
        }
    }    
}
