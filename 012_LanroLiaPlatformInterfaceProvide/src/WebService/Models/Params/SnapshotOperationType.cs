/*
 * Snapshot action, written as "create", "consolidate" or "revert". CREATE has value 0, so it is
 * the value when unset.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params {
  [DataContract]
  [JsonConverter( typeof( StringEnumConverter ) )]
  public enum SnapshotOperationType {
    [EnumMember( Value = "create" )]
    CREATE,
    [EnumMember( Value = "consolidate" )]
    CONSOLIDATE,
    [EnumMember( Value = "revert" )]
    REVERT
  }
}
