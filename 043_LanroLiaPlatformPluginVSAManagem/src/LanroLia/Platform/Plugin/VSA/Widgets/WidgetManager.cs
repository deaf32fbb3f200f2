/*
 * Builds the single dashboard container at construction and indexes both the containers and all
 * their widgets by name for lookup.
 */
using System.Collections.Generic;
using System.Linq;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.Widgets;

namespace LanroLia.Platform.Plugin.VSA.Widgets
{
    public sealed class WidgetManager : IWidgetManager
    {
        private readonly Dictionary<string, WidgetContainer> _containers;
        private readonly Dictionary<string, Widget> _widgets;

        public WidgetManager(IInfrastructureService infrastructureService)
        {
            var dashboard = new Dashboard(infrastructureService);
            _containers = new Dictionary<string, WidgetContainer> { { dashboard.Name, dashboard } };

            _widgets = new Dictionary<string, Widget>();
            // Widgets from every container share one dictionary, so equal widget names in two
            // containers would make Add throw.
            foreach (var widget in _containers.SelectMany(i => i.Value)) _widgets.Add(widget.Name, widget);
        }

        /// <summary>
        /// ToArray hands out a fresh array, so callers cannot change the manager's collections
        /// through it.
        /// </summary>
        public IList<Widget> GetWidgets()
        {
            return _widgets.Values.ToArray();
        }

        public IList<WidgetContainer> GetWidgetContainers()
        {
            return _containers.Values.ToArray();
        }

        /// <summary>
        /// An unknown id throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public Widget GetWidget(string id)
        {
            return _widgets[id];
        }

        public WidgetContainer GetWidgetContainer(string id)
        {
            return _containers[id];
        }
    }
}
