using Newtonsoft.Json;
using PluginPersist.Entities;
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.DataProviders
{
    /// <summary>
    /// The records of every physical disk the local node has reported, kept in the persist storage by serial, so
    /// a disk that is gone can still be shown (as offline).
    /// </summary>
    internal class DiskPersistProvider : IDiskPersistProvider
    {
        private const string UID = "4b9e2c1e-6f0a-4d7e-9c33-1f4f6a0d2b71";
        private readonly IPersistStorage _persistStorage;
        private static readonly object _syncObj = new object();

        public DiskPersistProvider(IPersistStorage persistStorage)
        {
            _persistStorage = persistStorage;
        }

        public void UpdateDisks(List<StoragePhysicalDisk> physicalDisks)
        {
            lock (_syncObj)
            {
                List<DtoPhysicalDisk> disks = GetDisks().Where(d => !physicalDisks.Any(p => p.Serial == d.Serial)).ToList();
                disks.AddRange(physicalDisks.Where(p => !p.IsSystem).Select(p => new DtoPhysicalDisk
                {
                    Id = p.Id, Name = p.Name, Serial = p.Serial, SizeBytes = p.SizeBytes, SlotNumber = p.SlotNumber,
                    BusProtocol = p.BusProtocol, MediaType = p.MediaType, IsHotSpare = p.HotSpare
                }));
                _persistStorage.SaveObject(new DtoVSADataContainer(UID, JsonConvert.SerializeObject(disks)));
            }
        }

        /// <summary>
        /// Drops the records of the disk name whose serial is not among the serials of the disks present; the number
        /// dropped.
        /// </summary>
        public int RemoveMissingDisk(string name, List<string> presentSerials)
        {
            lock (_syncObj)
            {
                List<DtoPhysicalDisk> disks = GetDisks().ToList();
                int removed = disks.RemoveAll(d => d.Name == name && !presentSerials.Contains(d.Serial));
                _persistStorage.SaveObject(new DtoVSADataContainer(UID, JsonConvert.SerializeObject(disks)));
                return removed;
            }
        }

        public IEnumerable<DtoPhysicalDisk> GetDisks()
        {
            string data = _persistStorage.LoadObject<DtoVSADataContainer>(UID)?.Data;
            return string.IsNullOrEmpty(data) ? new List<DtoPhysicalDisk>() : JsonConvert.DeserializeObject<List<DtoPhysicalDisk>>(data);
        }
    }
}
