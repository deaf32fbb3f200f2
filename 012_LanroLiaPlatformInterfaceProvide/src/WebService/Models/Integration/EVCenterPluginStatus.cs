/*
 * Install state of the vCenter plugin as JSON strings. VCenterUnavailable serializes as
 * "unavailable" and VCenterInvalidCreds as "invalidCreds", which are shorter than their
 * identifiers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration {
    [DataContract]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum EVCenterPluginStatus {
        [EnumMember( Value = "notInstalled" )]
        NotInstalled,
        [EnumMember( Value = "installed" )]
        Installed,
        [EnumMember( Value = "unavailable" )]
        VCenterUnavailable,
        [EnumMember( Value = "invalidCreds" )]
        VCenterInvalidCreds
    }
}
