/*
 * Fetches widgets through the plugin command "GetWidgets" and maps the returned DTO list to a
 * WidgetCollection. The two public methods differ only in the query they build, all widgets or
 * those of one container, and both pass through the private GetWidgets.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.UI;
using LanroLia.Platform.InterfaceProvider.Widgets.Models;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.UI
{
    internal class WidgetsServiceProvider : DataServiceAdapterBase, IWidgetsServiceProvider
    {
        public WidgetsServiceProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider)
            : base(sessionContext, pluginServiceProvider) { }

        public WidgetCollection GetAllWidgets(bool includeData)
        {
            // Container filtering stays off, so every widget is requested.
            var query = new DtoWidgetQuery
            {
                IncludeData = includeData
            };

            return GetWidgets(query);
        }
        public WidgetCollection GetWidgets(string containerId, bool includeData)
        {
            var query = new DtoWidgetQuery
            {
                ContainerId = containerId,
                FilterByContainerId = true,
                IncludeData = includeData
            };

            return GetWidgets(query);
        }
        private WidgetCollection GetWidgets(DtoWidgetQuery query)
        {
            CommandResponse response = ExecuteGetCommand("GetWidgets", query);

            // The as cast gives null when the response has no result, no value or a value of
            // another type, and that null goes to the mapper.
            var dtoWidgets = response.GetResult<DtoOperationResult>()?.Value as DtoList<DtoWidget>;

            return VSAManagmentRestProvider._componentsModelMapper.Map<WidgetCollection>(dtoWidgets);
        }
    }
}
