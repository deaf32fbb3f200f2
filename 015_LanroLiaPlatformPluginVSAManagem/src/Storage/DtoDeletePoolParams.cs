/*
 * Identifies a pool to delete by its pool and node identifiers.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoDeletePoolParams : DtoBase
    {
        public string PoolId { get; set; }
        public string NodeId { get; set; }
    }
}
