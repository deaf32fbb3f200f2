/*
 * Turns generic command metadata into typed properties. The copying constructor takes the caller
 * fields and a list copy of the name/value collection, then looks up each property by a fixed key.
 * Each lookup needs an exact, case-sensitive match and takes the first entry found, so a missing
 * key leaves that property null.
 */
using System.Linq;
using LanroLia.Common.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DTO.Adapters {
    public class DtoVSACommandMetadata : DtoCommandMetadata {
        public string EntityId { get; set; }
        public string EntityName{ get; set; }
        public string EntityType { get; set; }
        public string ActionType { get; set; }
        public string SourceType { get; set; }
        public string NodeName { get; set; }
        public string NodeId { get; set; }

        public DtoVSACommandMetadata() { }
        
        public DtoVSACommandMetadata(DtoCommandMetadata commandMetadata) {
            // This copy must be set before the lookups below, because GetPropertyValue reads it; a
            // null source leaves it null, and then every looked-up property is null.
            MetadataCollection = commandMetadata?.MetadataCollection?.ToList();
            CallerId = commandMetadata?.CallerId;
            CallerName = commandMetadata?.CallerName;
            EntityId = GetPropertyValue("entity_id");
            EntityName = GetPropertyValue("entity_name");
            EntityType = GetPropertyValue("entity_type_info");
            ActionType = GetPropertyValue("action_type");
            SourceType = GetPropertyValue("type_info");
            NodeName = GetPropertyValue("node_name");
            NodeId = GetPropertyValue("node_id");
        }

        private string GetPropertyValue(string metadataKey) {
            return MetadataCollection?
                    .FirstOrDefault(p => p.Name.Equals(metadataKey))?
                    .Value;
        }
    }
}
