/*
 * Constant string keys for tagging command metadata with an action type, entity id, entity name
 * and type information.
 */
namespace LanroLia.Platform.Plugin.VSAManagement
{
    public class CommandMetadataKeys
    {
        public const string ActionType = "action_type";
        public const string EntityId = "entity_id";
        public const string EntityTypeInfoMetadataKey = "entity_type_info";
        public const string EntityName = "entity_name";
        public const string TypeInfo = "type_info";
    }
}
