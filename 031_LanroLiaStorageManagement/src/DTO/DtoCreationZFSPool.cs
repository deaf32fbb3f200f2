/*
 * Holds a ZFS pool creation request: the pool name, the RAID type as text and the list of disks.
 */
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    public class DtoCreationZFSPool
    {
        public string PoolName { get; set; }
        public string RaidType { get; set; }
        public List<string> Disks { get; set; }
    }
}
