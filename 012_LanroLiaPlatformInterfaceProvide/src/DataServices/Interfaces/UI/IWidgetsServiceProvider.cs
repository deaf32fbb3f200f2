/*
 * Declares fetching all widgets or one container's widgets, each with a flag that chooses whether
 * widget data is included.
 */
using LanroLia.Platform.InterfaceProvider.Widgets.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.UI
{
    public interface IWidgetsServiceProvider
    {
        WidgetCollection GetAllWidgets(bool includeData);
        WidgetCollection GetWidgets(string containerId, bool includeData);
    }
}
