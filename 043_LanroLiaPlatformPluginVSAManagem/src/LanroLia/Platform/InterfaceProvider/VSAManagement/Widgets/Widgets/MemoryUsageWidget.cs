/*
 * Reports this host's memory as a single-source usage widget, copying used, free and total from
 * the refreshed hardware info under the local appliance's host name.
 */
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSA.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation.ResourceUsage;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.Widgets
{
    /// <summary>
    ///     Memory of this host, in bytes.
    /// </summary>
    public sealed class MemoryUsageWidget : Widget
    {
        public MemoryUsageWidget(WidgetContainer container, IInfrastructureService infrastructureService)
            : base(container, infrastructureService)
        {
        }

        public override string Name => WidgetConstants.MemoryUsage;

        protected override Task<DtoWidgetData> GetDtoWidgetDataAsync()
        {
            var memory = InfrastructureService.GetHardwareInfo().Memory;
            // Free is taken as reported rather than derived as total minus used, and TotalUsed
            // repeats the one source's used value, so all figures stay in the units the hardware
            // info gives.
            var source = new DtoResourceSource
            {
                Name = InfrastructureService.LocalStorageAppliance.HostName,
                Used = memory.Used,
                Free = memory.Free,
                Total = memory.Total
            };
            return Task.FromResult<DtoWidgetData>(new DtoResourceUsageWidgetData { Sources = new[] { source }, TotalUsed = source.Used });
        }
    }
}
