/*
 * One grouping rule for a suggested layout: allowed pool types, disks per group, group size, and
 * whether the rule may be modified.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles
{
    public class DtoSuggestedRules
    {
        public IReadOnlyCollection<DtoPoolType> AllowedPoolTypes { get; set; }
        public int NumberDisksInGroup { get; set; }
        public int GroupSize { get; set; }
        public bool ModificationAvailability { get; set; }
    }
}
