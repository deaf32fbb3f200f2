#region

using System;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace LanroLia.Platform.Plugin.VSA.Widgets
{
    /// <summary>
    /// Named group of widgets, enumerable over its widgets; the name is used as a web API
    /// controller name and URL part.
    /// </summary>
    public class WidgetContainer : IEnumerable<Widget>
    {
        private readonly Dictionary<string, Widget> _widgets = new Dictionary<string, Widget>();

        #region Constructors

        public WidgetContainer(string name, IInfrastructureService infrastructureService)
        {
            // Name is the lookup key and URL segment, so null or empty is rejected.
            if (String.IsNullOrEmpty(name))
                throw new ArgumentException(
                    @"Widget container name cannot be null or empty.", "name");

            // name will be used in web api as a controller name, and as a part of URL
            Name = name;
            InfrastructureService = infrastructureService;
        }

        #endregion

        /// <summary>
        ///     Widget container name.
        /// </summary>
        public string Name { get; }

        public IInfrastructureService InfrastructureService { get; }

        #region IEnumerable implementation

        public IEnumerator<Widget> GetEnumerator()
        {
            return _widgets.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _widgets.Values.GetEnumerator();
        }

        #endregion

        public Widget this[string widgetId] => GetWidget(widgetId);

        /// <summary>
        ///     Return widget by Id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Widget GetWidget(string id)
        {
            // Throws KeyNotFoundException for an unknown id rather than returning null.
            return _widgets[id];
        }

        /// <summary>
        ///     Add new widget.
        /// </summary>
        /// <param name="widget"></param>
        protected void AddWidget(Widget widget)
        {
            // Widget names must be unique within a container; a duplicate throws
            // ArgumentException.
            _widgets.Add(widget.Name, widget);
        }
    }
}
