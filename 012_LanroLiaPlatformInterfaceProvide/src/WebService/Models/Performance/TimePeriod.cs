using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance {
  /// <summary>
  /// Members are sent as the lowercase EnumMember strings. Their numeric values are fixed
  /// explicitly.
  /// </summary>
  [DataContract]
  [JsonConverter(typeof(StringEnumConverter))]
  public enum TimePeriod {
    /// <summary>
    /// NotUsed is 0. The value 1 is left unused, so Live starts at 2.
    /// </summary>
    [EnumMember( Value = "notUsed" )]
    NotUsed,
    /* first unused is 1 */
    [EnumMember( Value = "live" )]
    Live = 2,
    /// <summary>
    /// The members from Hour to Year count up from Live, so Hour is 3 and Year is 7. Inserting a
    /// member here would change those numbers.
    /// </summary>
    [EnumMember( Value = "hour" )]
    Hour,/* last hour */
    [EnumMember( Value = "day" )]
    Day,/* last day */
    [EnumMember( Value = "week" )]
    Week,/* last week */
    [EnumMember( Value = "month" )]
    Month,/* last month */
    [EnumMember( Value = "year" )]
    Year/* last year */
  }
}
