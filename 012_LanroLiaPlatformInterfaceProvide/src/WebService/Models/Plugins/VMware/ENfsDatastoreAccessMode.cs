/*
 * Access mode of an NFS datastore, named "readWrite" or "readOnly" through EnumMember. ReadWrite
 * has value 0 and is the default.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware {
  [JsonConverter( typeof( StringEnumConverter ) )]
  [DataContract]
  public enum ENfsDatastoreAccessMode {
    [EnumMember( Value = "readWrite" )]
    ReadWrite,
    [EnumMember( Value = "readOnly" )]
    ReadOnly
  }
}
