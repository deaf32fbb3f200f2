namespace PluginPersist.Entities
{
    public class DtoVolume
    {
    }

    /// <summary>
    /// Record of a virtual volume kept by the cache LUN manager; not Created while its creation task runs.
    /// </summary>
    public class DtoVirtualVolume
    {
        public string Name { get; set; }
        public string Target { get; set; }
        public string NodeId { get; set; }
        public LanroLia.Storage.Management.Storage.CacheLunType Type { get; set; }
        public bool Created { get; set; }
        public List<LanroLia.Storage.Management.Storage.VirtualVolumePartnerInfo> Partners { get; set; } = new();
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
