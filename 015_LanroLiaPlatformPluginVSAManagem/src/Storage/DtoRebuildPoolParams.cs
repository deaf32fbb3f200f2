/*
 * Groups the inputs for rebuilding one pool on one node: string lists of disks to remove and of
 * replacement disks, plus a Replace flag.
 */
using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoRebuildPoolParams : DtoBase
    {
        public string NodeId { get; set; }

        public string PoolId { get; set; }

        public List<string> RemoveDisks { get; set; }

        public List<string> ReplacementDisks { get; set; }

        public bool Replace { get; set; }
    }
}
