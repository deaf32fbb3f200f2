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
        public string Id { get; set; }
        public string Name { get; set; }
        public string Serial { get; set; }
        public long SizeBytes { get; set; }
        public string SlotNumber { get; set; }
        public string BusProtocol { get; set; }
        public LanroLia.Storage.Management.DTO.MediaType MediaType { get; set; }
        public bool IsHotSpare { get; set; }
    }
}
