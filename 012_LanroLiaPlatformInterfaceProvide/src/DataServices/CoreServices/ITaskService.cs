using System;
using System.Collections.Generic;
using LanroLia.Common.Command;
using LanroLia.Common.Task;


namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.CoreServices
{
    /// <summary>
    /// Service for working with Task.
    /// </summary>
    public interface ITaskService
    {
        /// <summary>
        /// Getting of task information.
        /// </summary>
        /// <param name="taskId">Task identification key.</param>
        /// <returns>Task information.</returns>
        IAsyncTask GetTask(string taskId);

        /// <summary>
        /// Getting tasks information.
        /// </summary>
        /// <returns>Tasks information.</returns>
        IEnumerable<IAsyncTask> GetTasks();

        /// <returns>Task information.</returns>
        CommandResponse ExecuteTask(Func<ICommandExecutionContext, CommandResponse> func, string commandName, ICommandParameters parameters = null);
    }
}
