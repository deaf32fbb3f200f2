/*
 * Extends the pool creation parameters with the target pool id and with lists of disks and
 * hot-spare disks to add or remove.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoEditingPoolParams : DtoCreationPoolParams
    {
        public string PoolId { get; set; }
        public List<string> NewDisks { get; set; }
        public List<string> NewHotSpareDisks { get; set; }
        public List<string> RemoveHotSpareDisks { get; set; }
    }
}
