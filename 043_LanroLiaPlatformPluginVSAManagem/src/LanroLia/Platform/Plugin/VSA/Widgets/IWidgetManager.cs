using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSA.Widgets
{
    /// <summary>
    /// The widget containers and their widgets, found by name.
    /// </summary>
    public interface IWidgetManager
    {
        IList<Widget> GetWidgets();

        IList<WidgetContainer> GetWidgetContainers();

        Widget GetWidget(string id);

        WidgetContainer GetWidgetContainer(string id);
    }
}
