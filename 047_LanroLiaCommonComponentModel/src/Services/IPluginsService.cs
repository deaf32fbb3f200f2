using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.Configuration;

namespace LanroLia.Common.Services;

/// <summary>
/// Finds the platform's plugins and runs their commands.
/// </summary>
public interface IPluginsService : IPlatformService
{
    /// <summary>
    /// The uid of the plugin with this name; null when there is none.
    /// </summary>
    ComponentUid LookupPlugin(string name);

    /// <summary>
    /// Runs the plugin's command handler of this name with the parameters' arguments.
    /// </summary>
    CommandResponse ExecuteCommand(ComponentUid pluginUid, string commandName, CommandParameters parameters);
}
