#region

using System;
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Utils;
using WidgetState = LanroLia.Platform.Plugin.VSA.DTO.Widgets.EWidgetState;

#endregion

namespace LanroLia.Platform.Plugin.VSA.Widgets
{
    /// <summary>
    /// Base for cached dashboard widgets: data is produced by GetDtoWidgetDataAsync and held in an
    /// ObjectCache refreshed every RefreshInterval.
    /// </summary>
    public abstract class Widget
    {
        // Time to refresh data in cache.
        public static readonly TimeSpan DefaultRefreshInterval = TimeSpan.FromSeconds(30);

        // Cached dashboard widget data.
        private readonly ObjectCache<DtoWidgetData> _objectCache;

        // widget state (calculated property)
        private volatile WidgetState _state;

        /// <summary>
        ///     Widget should set its name, which will be used as a key in container dictionary.
        ///     Also, name will be used as part of WebApi and HTML path.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        ///     WidgetContainer object, who owns this Widget.
        /// </summary>
        public WidgetContainer Container { get; }

        public IInfrastructureService InfrastructureService { get; }

        /// <summary>
        ///     Widget state. Widget can be disabled in certain conditions, the other method are not updated until enabled back.
        /// </summary>
        public WidgetState State => _state;

        /// <summary>
        ///     Required data update interval. Initialized in Ctor only.
        /// </summary>
        public TimeSpan RefreshInterval { get; } = DefaultRefreshInterval;

        /// <summary>
        ///     Abstract class for all widgets.
        /// </summary>
        /// <param name="container">Container reference.</param>
        /// <param name="refreshInterval"></param>
        protected Widget(WidgetContainer container, IInfrastructureService infrastructureService, TimeSpan? refreshInterval = null)
        {
            // Container and service are required; a null here fails construction rather than later
            // on first refresh.
            Container = container ?? throw new ArgumentNullException(nameof(container));
            InfrastructureService = infrastructureService ?? throw new ArgumentNullException(nameof(infrastructureService));

            RefreshInterval = refreshInterval ?? DefaultRefreshInterval;
            // The cache takes milliseconds as int, so an interval beyond about 24.8 days overflows
            // the cast.
            _objectCache = new ObjectCache<DtoWidgetData>(UpdateDtoWidgetData, (int)RefreshInterval.TotalMilliseconds);
        }

        /// <summary>
        ///     Start the widget. Widget may be updated in cache, while report is not requested, but report is not ready
        ///     immediately
        /// </summary>
        public virtual void Start()
        {
            // State starts at its default until Start is called; GetDto returns no data for a
            // widget that is not Enabled.
            _state = WidgetState.Enabled;
        }

        /// <summary>
        ///     Stop cached widget updates.
        /// </summary>
        public virtual void Stop()
        {
            _state = WidgetState.Disabled;
        }

        /// <summary>
        ///     Force refresh the cache.
        /// </summary>
        public virtual void Refresh()
        {
            // A disabled widget ignores refresh requests, so its cache keeps its last contents.
            if (_state == WidgetState.Disabled)
                return;

            _objectCache.Refresh(true, true);
        }

        /// <summary>
        ///     Get DTO widget object.
        /// </summary>
        /// <param name="includeData">Include cached data.</param>
        /// <param name="forceRefresh">Requires refresh before sending data</param>
        /// <returns></returns>
        public virtual DtoWidget GetDto(bool includeData = true, bool forceRefresh = false)
        {
            // first, update the cache if requested
            if (forceRefresh && includeData)
                Refresh();

            // get dto report
            var res = GetDtoWidget();

            // add cached report to the widget
            res.Data = includeData && _state == WidgetState.Enabled
                ? _objectCache.GetCachedEntity()
                : null;

            // populate generic values
            PopulateDtoWidget(res);

            // Data is null whenever includeData is false or the widget is not Enabled, even if the
            // cache holds an entry.
            return res;
        }

        /// <summary>
        ///     Return base-type object, which will be populated in GetDto main method with base properties and returned to
        ///     client-side.
        /// </summary>
        /// <returns></returns>
        protected virtual DtoWidget GetDtoWidget()
        {
            return new DtoWidget();
        }

        /// <summary>
        ///     Populate DtoWidgetobject within common properties, to be called in GetDto method to populate the result of
        ///     GetDtoWidget.
        /// </summary>
        /// <param name="widget"></param>
        protected virtual void PopulateDtoWidget(DtoWidget widget)
        {
            widget.Name = Name;
            widget.ContainerId = Container.Name;
            widget.State = State;
        }

        /// <summary>
        ///     Update widget data from the ObjectCache, which specifies IsRefreshNeeded and Refresh().
        /// </summary>
        /// <param name="rawObject"></param>
        private void UpdateDtoWidgetData(ref DtoWidgetData rawObject)
        {
            // Blocks the cache's refresh thread until the async fetch completes, because the cache
            // callback is synchronous.
            rawObject = GetDtoWidgetDataAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        ///     Implement this method to get data, which all need to be cached
        /// </summary>
        protected abstract Task<DtoWidgetData> GetDtoWidgetDataAsync();
    }
}
