namespace PluginPersist.Entities
{
    public class DtoVolume
    {
    }

    public class DtoVirtualVolume
    {
    }

    public class DtoPhysicalDisk
    {
    }
}
