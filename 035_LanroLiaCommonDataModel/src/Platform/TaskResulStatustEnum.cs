using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace LanroLia.Common.Data.Model.Platform
{
    /// <summary>
    /// Specifies ResulStatust Type
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum TaskResulStatustEnum
    {
        /// <summary>
        /// JSON and data contract output write these EnumMember names, e.g. "Success". Numbering
        /// starts at 1, so zero matches no member.
        /// </summary>
        [EnumMember(Value = "Success")]
        SuccessEnum = 1,
        [EnumMember(Value = "Warning")]
        WarningEnum = 2,
        [EnumMember(Value = "Error")]
        ErrorEnum = 3
    }
}
