/*
 * A suggested pool layout: the allowed pool types, rules for grouping disks, and the available
 * disks as strings.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles
{
    public class DtoSuggestedPoolLayout
    {
        public IEnumerable<DtoPoolType> AllowedPoolTypes { get; set; }
        public IReadOnlyCollection<DtoSuggestedRules> SuggestedRules { get; set; }
        public IEnumerable<string> AvailableDisks { get; set; }
    }
}
