/*
 * Gathers the string keys used in command metadata.
 */
namespace LanroLia.Common.DTO
{
    public class DtoCommandMetadataKeys
    {
        /// <summary>
        /// These are consts, so their values are compiled into the code that uses them, and
        /// changing one requires recompiling those callers.
        /// </summary>
        public const string ActionType = "action_type";

        public const string EntityId = "entity_id";

        public const string EntityTypeInfo = "entity_type_info";

        public const string EntityName = "entity_name";

        public const string TypeInfo = "type_info";

        public const string NodeName = "node_name";

        public const string NodeId = "node_id";
    }
}
