/*
 * Builds a storage usage widget with one source per known appliance, each naming the host and
 * comparing used bytes with the licensed maximum; TotalUsed sums used bytes across all sources.
 */
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSA.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation.ResourceUsage;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.Widgets
{
    /// <summary>
    ///     Storage in use on each appliance against the capacity its licence allows, in bytes.
    /// </summary>
    public sealed class StorageUsageWidget : Widget
    {
        public StorageUsageWidget(WidgetContainer container, IInfrastructureService infrastructureService)
            : base(container, infrastructureService)
        {
        }

        public override string Name => WidgetConstants.StorageUsage;

        protected override async Task<DtoWidgetData> GetDtoWidgetDataAsync()
        {
            // Appliances are queried concurrently, each fetching usage and then licence in turn;
            // if any call fails, WhenAll fails and no widget data is produced.
            var sources = await Task.WhenAll(InfrastructureService.StorageAppliances.Values.Select(async appliance =>
            {
                var usage = await appliance.GetStorageUsageAsync(null);
                var license = await appliance.GetLicenseAsync(null);
                // With no licence the total is 0, so Free comes out as minus the used bytes.
                decimal total = license?.MaxStorageCapacityBytes ?? 0;
                return new DtoResourceSource { Name = appliance.HostName, Used = usage.Used, Total = total, Free = total - usage.Used };
            }));
            return new DtoResourceUsageWidgetData { Sources = sources, TotalUsed = sources.Sum(p => p.Used) };
        }
    }
}
