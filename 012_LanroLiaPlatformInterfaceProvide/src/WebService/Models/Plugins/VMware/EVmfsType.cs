/*
 * VMFS version of a datastore, named "vmfs_6" or "vmfs_5". VMFS6 comes first with value 0 and is
 * the default.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware {
  [JsonConverter( typeof( StringEnumConverter ) )]
  [DataContract]
  public enum EVmfsType {
    [EnumMember( Value = "vmfs_6" )]
    VMFS6,
    [EnumMember( Value = "vmfs_5" )]
    VMFS5
  }
}
