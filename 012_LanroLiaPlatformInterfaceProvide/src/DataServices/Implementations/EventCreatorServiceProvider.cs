/*
 * Maps the REST event parameters to the plugin DTO and sends them as the plugin's CreateEvent
 * command, using the session and plugin provider held by the base adapter. The caller learns only
 * whether the call succeeded.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
    /// <summary>
    /// Puts an event from outside (vCenter plugin, update manager) into the plugin's event log.
    /// </summary>
    internal class EventCreatorServiceProvider : DataServiceAdapterBase, IEventCreatorServiceProvider
    {
        public EventCreatorServiceProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider) : base(sessionContext, pluginServiceProvider)
        {
        }

        public bool CreateEvent(EventCreateParams eventCreateParams)
        {
            var response = ExecuteGetCommand("CreateEvent", Mapper.Map<DtoEventCreateParams>(eventCreateParams));
            // Any response that does not report failure counts as success, and no payload is read
            // from it.
            return !response.IsFailed();
        }
    }
}
