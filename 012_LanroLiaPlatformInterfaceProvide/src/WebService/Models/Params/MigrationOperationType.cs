/*
 * Migration kind, which Newtonsoft.Json writes as "live_migration", "quick_migration" or "move".
 * LIVE_MIGRATION has value 0, so an unset field holds it.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params {
    [DataContract]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum MigrationOperationType {
        [EnumMember( Value = "live_migration" )]
        LIVE_MIGRATION,
        [EnumMember( Value = "quick_migration" )]
        QUICK_MIGRATION,
        [EnumMember( Value = "move" )]
        MOVE
    }
}
