/*
 * Builds the page container named "dashboard" and fills it with five widgets. Each widget is
 * created with this container as its owner and with the shared infrastructure service, then
 * registered under its own Name through the base AddWidget.
 */
using LanroLia.Platform.Plugin.VSA.Widgets;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.Widgets
{
    /// <summary>
    ///     Dashboard page container and storage of widgets.
    /// </summary>
    public sealed class Dashboard : WidgetContainer
    {
        // widgets
        public SummaryWidget SummaryWidget { get; }
        public VirtualDiskAvailabilityWidget VirtualDiskAvailabilityWidget { get; }
        private StorageUsageWidget StorageUsageWidget { get; }
        private CpuUsageWidget CpuUsageWidget { get; }
        private MemoryUsageWidget MemoryUsageWidget { get; }

        /// <summary>
        ///     Ctor.
        /// </summary>
        /// <param name="infrastructureService"></param>
        public Dashboard(IInfrastructureService infrastructureService) : base("dashboard", infrastructureService)
        {
            SummaryWidget = new SummaryWidget(this, infrastructureService);
            VirtualDiskAvailabilityWidget = new VirtualDiskAvailabilityWidget(this, infrastructureService);
            StorageUsageWidget = new StorageUsageWidget(this, infrastructureService);
            CpuUsageWidget = new CpuUsageWidget(this, infrastructureService);
            MemoryUsageWidget = new MemoryUsageWidget(this, infrastructureService);

            // Registration has to follow construction because AddWidget keys the base dictionary
            // by widget.Name. Two widgets with the same Name would make Dictionary.Add throw and
            // abort the constructor.
            AddWidget(SummaryWidget);
            AddWidget(VirtualDiskAvailabilityWidget);
            AddWidget(StorageUsageWidget);
            AddWidget(CpuUsageWidget);
            AddWidget(MemoryUsageWidget);
        }
    }
}
