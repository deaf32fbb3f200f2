/*
 * One log entry for a VMware plugin task: message text, outcome and start time in UTC, with all
 * three marked required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware
{
  [DataContract]
  public class LogRecordModel
  {
    /// <summary>
    /// Values start at 1, so the default value 0 matches no named member; the EnumMember names give
    /// the strings Success, Warning and Error.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResultEnum
    {
      /// <summary>
      /// Enum SuccessEnum for "Success".
      /// </summary>
      [EnumMember(Value = "Success")]
      SuccessEnum = 1,

      /// <summary>
      /// Enum WarningEnum for "Warning".
      /// </summary>
      [EnumMember(Value = "Warning")]
      WarningEnum = 2,

      /// <summary>
      /// Enum ErrorEnum for "Error".
      /// </summary>
      [EnumMember(Value = "Error")]
      ErrorEnum = 3
    }

    [Required]
    [DataMember(Name = "message")]
    public string Message { get; set; }

    [Required]
    [DataMember(Name = "result")]
    public ResultEnum Result { get; set; }

    [Required]
    [DataMember(Name = "startTimeUtc")]
    public DateTime StartTimeUtc { get; set; }
  }
}
