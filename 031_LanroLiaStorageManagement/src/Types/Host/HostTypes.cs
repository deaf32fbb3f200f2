/*
 * Plain records describing host hardware: a disk known by its slot and a SCSI device, with every
 * field kept as a string.
 */
namespace LanroLia.Storage.Management.Types.Host
{
    public class HardwareStorageDisk
    {
        public string Slot { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Kept as text rather than a byte count.
        /// </summary>
        public string Size { get; set; }
        public string Model { get; set; }
    }

    public class SCSIDevice
    {
        public string Hctl { get; set; }
        public string Type { get; set; }
        public string Vendor { get; set; }
        public string Model { get; set; }
        public string Device { get; set; }
    }
}
