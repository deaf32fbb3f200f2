/*
 * Carries one physical disk's name, size, bus, slot, media type and hardware RAID flag, with no
 * JSON attributes.
 */
namespace LanroLia.Storage.Management.DTO
{
    public class PhysicalDiskInfo
    {
        public string DiskName { get; set; } = string.Empty;

        public long SizeBytes { get; set; }

        public string? BusProtocol { get; set; }

        public string? SlotNumber { get; set; }

        public MediaType Type { get; set; }

        public bool IsHardwareRaid { get; set; }

    }
}
