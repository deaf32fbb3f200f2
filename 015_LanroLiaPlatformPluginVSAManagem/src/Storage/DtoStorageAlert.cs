/*
 * Describes one storage alert on a node: which node, the kind and name of the affected entity, and
 * a text description.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoStorageAlert : DtoBase
    {
        public string NodeId { get; set; }

        public string NodeName { get; set; }

        public DtoAlertType Entity { get; set; }

        public string EntityName { get; set; }

        public string Description { get; set; }
    }
}
