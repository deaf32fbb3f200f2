/*
 * Holds the reported state of one virtual disk: its status and maintenance flag, used, free and
 * total capacity, placement on storage and nodes, replication, boot order and cache settings. It
 * derives from DtoBase, so it also carries whatever members that base type defines.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Storage.Management.DTO
{
    public class DtoVirtualDisk : DtoBase
    {
        public DiskStatus Status { get; set; }
        public bool MaintenanceMode { get; set; }
        public decimal Used { get; set; }
        public decimal Free { get; set; }
        public string StorageName { get; set; }
        public string Assigment { get; set; }
        public string NodeName { get; set; }
        public IEnumerable<string> AvailableNodeIds { get; set; }
        public int DiskNumber { get; set; }
        public string Partition { get; set; }
        public decimal Capacity { get; set; }
        public Availability Availability { get; set; }
        public ReplicationFactorType ReplicationFactor { get; set; }
        public string SerialId { get; set; }
        public string VhdPath { get; set; }
        public DiskState State { get; set; }
        public int BootOrder { get; set; }
        public DtoCacheMode CacheMode { get; set; }
        public decimal CacheSizeMb { get; set; }
        public string Owner { get; set; }
    }
}
