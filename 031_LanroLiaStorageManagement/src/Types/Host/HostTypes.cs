namespace LanroLia.Storage.Management.Types.Host
{
    public class HardwareStorageDisk
    {
    }

    public class SCSIDevice
    {
    }
}
