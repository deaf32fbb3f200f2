/*
 * Input for creating a ZFS volume: pool, volume name, mount point and a long size.
 */
namespace LanroLia.Storage.Management.HostComponent.Types
{
    public class CreateZFSVolumeParams
    {
        public string PoolName { get; set; }

        public string VolumeName { get; set; }

        public string MountPoint { get; set; }

        public long VolumeSizeMegabites { get; set; } 
    }
}
