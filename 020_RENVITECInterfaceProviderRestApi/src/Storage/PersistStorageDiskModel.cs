/*
 * Describes one disk as a data contract in which each property maps to a fixed JSON key. The keys
 * mix camelCase, such as partitionUuid, with snake_case, such as media_type and size_bytes.
 * StoragePool lists these records under its failedRemovedDisks key.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class PersistStorageDiskModel
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }
        
        [DataMember(Name = "partitionUuid")]
        public string PartitionUuid { get; set; }
        
        [DataMember(Name = "name")]
        public string Name { get; set; }
        
        [DataMember(Name = "serial")]
        public string Serial { get; set; }
        
        [DataMember(Name = "media_type")]
        public MediaType MediaType { get; set; }
        
        /// <summary>
        /// Raw size as a 64-bit count of bytes, so it can hold sizes past 2 GiB that an int would
        /// overflow.
        /// </summary>
        [DataMember(Name = "size_bytes")]
        public long SizeBytes { get; set; }
        
        [DataMember(Name = "slot_number")]
        public string SlotNumber { get; set; }
        
        [DataMember(Name = "bus_protocol")]
        public string BusProtocol { get; set; }
    }
}
