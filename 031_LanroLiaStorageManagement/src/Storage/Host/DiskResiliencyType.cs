/*
 * Lists hardware RAID levels for disks; HW_DISK_Unknown is zero and therefore the default.
 */
namespace LanroLia.Storage.Management.Storage.Host
{
    public enum DiskResiliencyType
    {
        HW_DISK_Unknown,
        HW_DISK_RAID0,
        HW_DISK_RAID1,
        HW_DISK_RAID5,
        HW_DISK_RAID6,
        HW_DISK_RAID10,
        HW_DISK_RAID50,
        HW_DISK_RAID60
    }
}
