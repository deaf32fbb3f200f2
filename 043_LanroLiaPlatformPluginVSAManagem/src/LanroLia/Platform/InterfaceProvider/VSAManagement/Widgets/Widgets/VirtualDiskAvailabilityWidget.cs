/*
 * Adds up virtual disk availability counts from every appliance into one widget: simple, not
 * available, limited and high availability.
 */
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSA.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.Widgets
{
    /// <summary>
    ///     Virtual disks of all appliances counted by availability.
    /// </summary>
    public sealed class VirtualDiskAvailabilityWidget : Widget
    {
        public VirtualDiskAvailabilityWidget(WidgetContainer container, IInfrastructureService infrastructureService)
            : base(container, infrastructureService)
        {
        }

        public override string Name => WidgetConstants.VirtualDiskAvailabilityWidgetName;

        protected override async Task<DtoWidgetData> GetDtoWidgetDataAsync()
        {
            // All appliances are queried at once and the four counts are summed field by field;
            // two appliances with 3 and 2 simple disks give Simple 5. With no appliances every
            // count is 0, and one failing appliance fails the whole widget.
            var counts = await Task.WhenAll(InfrastructureService.StorageAppliances.Values
                .Select(appliance => appliance.GetVirtualDiskAvailabilityDataAsync(null)));
            return new DtoVirtualDiskAvailabilityWidgetData
            {
                Simple = counts.Sum(p => p.Simple),
                NotAvailable = counts.Sum(p => p.NotAvailable),
                LimitedAvailability = counts.Sum(p => p.LimitedAvailability),
                HighAvailability = counts.Sum(p => p.HighAvailability)
            };
        }
    }
}
