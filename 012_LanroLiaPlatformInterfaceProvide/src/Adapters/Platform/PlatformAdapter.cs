/*
 * Runs named commands on a plugin through the platform's plugin service, which is fetched again,
 * along with the task manager, on each platform change.
 */
using LanroLia.Common.Task;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.Services;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.Platform
{
    internal sealed class PlatformAdapter : AdapterBase
    {
        private ITaskManager _taskManager;
        private IPluginsService _pluginService;

        protected override void OnPlatformChanged()
        {
            _pluginService = this.Platform?.Services.GetService<IPluginsService>();
            _taskManager = Platform?.GetTaskManager();
        }
        public CommandResponse ExecuteCommand(ComponentUid pluginUid, string commandName, params object[] args)
        {
            CommandParameters commandParameters = CommandParameters.Create(null, args);
            CommandResponse response = null;

            // Yields null without calling anything when no plugin service is cached, such as
            // before a platform is set.
            response = _pluginService?.ExecuteCommand(pluginUid, commandName, commandParameters);

            return response;
        }
    }
}
