/*
 * Widget data holding one integer per virtual disk availability category: Simple, NotAvailable,
 * LimitedAvailability and HighAvailability.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation
{
    public class DtoVirtualDiskAvailabilityWidgetData : VSA.DTO.Widgets.DtoWidgetData
    {
        public int Simple { get; set; }
        public int NotAvailable { get; set; }
        public int LimitedAvailability { get; set; }
        public int HighAvailability { get; set; }
    }
}
