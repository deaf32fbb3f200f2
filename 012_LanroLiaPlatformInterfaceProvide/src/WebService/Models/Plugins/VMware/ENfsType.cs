/*
 * NFS protocol version of a datastore. NFS41, named "nfs_41", comes first with value 0, so it is
 * the default.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware {
  [JsonConverter( typeof( StringEnumConverter ) )]
  [DataContract]
  public enum ENfsType {
[EnumMember( Value = "nfs_41" )]
NFS41,
[EnumMember( Value = "nfs_3" )]
NFS3
  }
}
