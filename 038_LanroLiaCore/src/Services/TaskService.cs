/*
 * Exposes task lookup and task launching as a platform service, backed by a task manager chosen
 * once in CreateInstance; lookups go through that manager, while new tasks go straight to the
 * command executor.
 */
using System;
using System.Collections.Generic;
using LanroLia.Common.Command;
using LanroLia.Common.Configuration;
using LanroLia.Common.DTO;
using LanroLia.Common.Services;
using LanroLia.Common.Task;
using LanroLia.Core.Command.Executors;
using LanroLia.Core.Tasks;
using LanroLia.Utils;

namespace LanroLia.Core.Services
{
    internal class TaskService : ITaskService, LanroLia.Common.Configuration.IPlatformService
    {
        private ITaskManager _taskManager;
        
        private TaskService(ITaskManager taskMng)
        {
            _taskManager = taskMng;
        }

        public static TaskService CreateInstance(IPlatformConfiguration config)
        {
            ITaskManager taskManager = config.GetServiceInstance<ITaskManager>();
            // The singleton manager is initialized with persistence storage even when the
            // configuration supplies its own manager; if no persist service is registered, the ?.
            // passes null.
            Singleton<Tasks.TaskManager>.Instance.Initialize(Singleton<PlatformService>.Instance.Services.GetService<IPersistService>()?.Storage);
            
            // The singleton is used only when the configuration registered no ITaskManager.
            if (taskManager == null)
            {
                taskManager = Singleton<Tasks.TaskManager>.Instance;
            }
            
            return new TaskService(taskManager);
        }
        
        public IAsyncTask GetTask(string taskId)
        {
            return _taskManager.GetTask(taskId);
        }

        public IEnumerable<IAsyncTask> GetTasks()
        {
            return _taskManager.GetTasks();
        }
        
        public IAsyncTask ExecuteTask(Func<ICommandExecutionContext, CommandResponse> func, 
            string commandName, 
            string description = null, 
            bool isInternal = true)
        {
            // Does not go through _taskManager; isInternal true gives TaskType.Internal and false
            // gives TaskType.External.
            return ServiceCommandExecutor.ExecuteTask(func, commandName,
                isInternal ? TaskType.Internal : TaskType.External, description);
        }
    }
}
