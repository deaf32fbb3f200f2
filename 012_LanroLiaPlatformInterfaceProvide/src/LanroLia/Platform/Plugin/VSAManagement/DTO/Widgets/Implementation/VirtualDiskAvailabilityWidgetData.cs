using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation
{
    /// <summary>
    /// Virtual disk availability widget data
    /// </summary>
    public class VirtualDiskAvailabilityWidgetData : LanroLia.Platform.InterfaceProvider.Widgets.Models.WidgetData
    {
        /// <summary>
        /// Amount of Simple virtual disk
        /// </summary>
        [DataMember(Name = "simple")]
        public int Simple { get; set; }

        /// <summary>
        /// Amount of non-available virtual disk
        /// </summary>
        [DataMember(Name = "nonAvailable")]
        public int NotAvailable { get; set; }

        /// <summary>
        /// Amount of virtual disk with limited availability
        /// </summary>
        [DataMember(Name = "limitedAvailability")]
        public int LimitedAvailability { get; set; }

        /// <summary>
        /// Amount of High available virtual disk
        /// </summary>
        [DataMember(Name = "highAvailability")]
        public int HighAvailability { get; set; }
    }
}
