namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Virtual disk availability data for sunburst chart
    /// </summary>
    public class DtoStorageVirtualDiskAvailabilityData
    {
        /// <summary>
        /// Simple virtual disks count
        /// </summary>
        public int Simple { get; set; }

        /// <summary>
        /// Virtual disks count in 'Not Available' state
        /// </summary>
        public int NotAvailable { get; set; }

        /// <summary>
        /// Virtual disks count in 'Limited Availability' state
        /// </summary>
        public int LimitedAvailability { get; set; }

        /// <summary>
        /// Virtual disks count in 'High Availability' state
        /// </summary>
        public int HighAvailability { get; set; }
    }
}
