/*
 * Holds a pool creation request: name, device count, devices as one string, mount point.
 */
namespace LanroLia.Storage.Management.DTO;

public class DtoCreationMD0Pool
{
    public string    PoolName    { get; set; }
    public int       DeviceCount { get; set; }
    public string    Devices     { get; set; }
    public string    MountPoint  { get; set; }
}
