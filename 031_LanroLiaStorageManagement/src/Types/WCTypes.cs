using Newtonsoft.Json;

namespace LanroLia.Storage.Management.Types
{
    /// <summary>
    /// Base of the objects the storage service returns; each type reads itself from the response text.
    /// </summary>
    public abstract class WCTypeBase
    {
        public abstract WCTypeBase DeserializeObject(string value);

        public abstract IList<WCTypeBase> DeserializeListObject(string value);
    }

    /// <summary>
    /// A VTL device of the storage service.
    /// </summary>
    public class WCSWVTLTarget
    {
        public string NodeId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string TargetName { get; set; }
        public string TapesPath { get; set; }
        public int SlotsStorage { get; set; }
        public int SlotsAvailable { get; set; }

        /// <summary>
        /// The LTO generation of the library's drives.
        /// </summary>
        public int DriveType { get; set; }
        public List<WCSWVTLTape> Tapes { get; set; } = new List<WCSWVTLTape>();
        public List<WCSWVTLTape> OfflineShelf { get; set; } = new List<WCSWVTLTape>();
    }

    /// <summary>
    /// A tape of a VTL device, in a slot (Location) or on the offline shelf.
    /// </summary>
    public class WCSWVTLTape
    {
        public string Barcode { get; set; }
        public string Location { get; set; }
        public string Type { get; set; }
        public string Size { get; set; }
        public string Used { get; set; }
        public bool WriteProtected { get; set; }
    }

    /// <summary>
    /// A device of the storage service.
    /// </summary>
    public class SWDevice
    {
        public string NodeId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Resources of the storage service host.
    /// </summary>
    public class StorageMonitorInfo
    {
        public int CpuCount { get; set; }
        public ulong RamTotalBytes { get; set; }
        public ulong RamAvailableMb { get; set; }
    }

    /// <summary>
    /// A device the storage service created.
    /// </summary>
    public class WCDevice : WCTypeBase
    {
        public string NodeId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string TargetName { get; set; }
        public string SerialId { get; set; }
        public ulong SizeBytes { get; set; }

        public override WCTypeBase DeserializeObject(string value)
        {
            return JsonConvert.DeserializeObject<WCDevice>(value);
        }

        public override IList<WCTypeBase> DeserializeListObject(string value)
        {
            return JsonConvert.DeserializeObject<List<WCDevice>>(value)?.ToList<WCTypeBase>();
        }
    }
}
