/*
 * Batches pool creation requests; Pools has no initializer, so it starts null.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoCreationPoolsParams : DtoBase
    {
        public List<DtoCreationPoolParams> Pools { get; set; }
    }
}
