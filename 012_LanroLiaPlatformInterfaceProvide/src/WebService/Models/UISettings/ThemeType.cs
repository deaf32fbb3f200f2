/*
 * UI color theme. The JSON names are PascalCase strings such as "HighContrastBlack" and differ
 * from the upper-case identifiers. STANDARD has value 0 and is the default.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings {
  [DataContract]
  [JsonConverter(typeof(StringEnumConverter))]
  public enum ThemeType {
    [EnumMember( Value = "Standard" )]
    STANDARD,
    [EnumMember( Value = "HighContrastClassic" )]
    HIGHT_CONTRAST_CLASSIC,
    [EnumMember( Value = "HighContrastWhite" )]
    HIGHT_CONTRAST_WHITE,
    [EnumMember( Value = "HighContrastBlack" )]
    HIGHT_CONTRAST_BLACK
  }
}
