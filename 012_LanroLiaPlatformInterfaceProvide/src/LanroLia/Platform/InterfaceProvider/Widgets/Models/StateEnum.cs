/*
 * Two-state value that Newtonsoft.Json writes as "enabled" or "disabled" instead of the numbers 1
 * or 2.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.Widgets.Models {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StateEnum
    {
        [EnumMember( Value = "enabled" )]
        EnabledEnum = 1,
        [EnumMember( Value = "disabled" )]
        DisabledEnum = 2
    }
}
