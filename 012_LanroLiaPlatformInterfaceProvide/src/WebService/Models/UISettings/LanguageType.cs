/*
 * UI language, written as the two-letter codes "en", "ru" or "de". EN has value 0 and is the
 * default.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings {
  [DataContract]
  [JsonConverter(typeof(StringEnumConverter))]
  public enum LanguageType {
    [EnumMember( Value = "en" )]
    EN,
    [EnumMember( Value = "ru" )]
    RU,
    [EnumMember( Value = "de" )]
    DE
  }
}
