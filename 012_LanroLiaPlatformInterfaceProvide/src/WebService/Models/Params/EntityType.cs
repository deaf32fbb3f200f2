/*
 * Kind of entity a request refers to. The JSON names mix casing: the vCenter members use
 * camelCase, while "UpdateManager" and "Appliance" start with a capital.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params {
    [DataContract]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum EntityType {
        [EnumMember( Value = "vCenterPlugin" )]
        VCenterPlugin,
        [EnumMember( Value = "vCenterUser" )]
        VCenterUser,
        [EnumMember( Value = "UpdateManager" )]
        UpdateManager,
        [EnumMember( Value = "Appliance" )]
        Appliance
    }
}
