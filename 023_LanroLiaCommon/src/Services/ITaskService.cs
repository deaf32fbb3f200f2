/*
 * Declares a platform service that finds asynchronous tasks by id or lists them all, and starts a
 * command function as a new task, marked internal unless told otherwise.
 */
using LanroLia.Common.Command;
using LanroLia.Common.Configuration;
using LanroLia.Common.Task;
using TaskStatus = LanroLia.Common.Task.TaskStatus;

namespace LanroLia.Common.Services;

public interface ITaskService : IPlatformService {
     IAsyncTask GetTask(string taskId);

     IEnumerable<IAsyncTask> GetTasks();

     IAsyncTask ExecuteTask(
          Func<ICommandExecutionContext, CommandResponse> func,
          string commandName,
          string description = null,
          bool isInternal = true);
}
