/*
 * Proposed pool layout: type, minimum disk count, group size and the chosen disk names.
 */
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    public class SuggestedPoolLayout
    {
        public PoolType Type { get; set; }

        public int MinNumberOfDisks { get; set; }

        public int GroupSize { get; set; }

        public List<string> Disks { get; set; }
    }
}
