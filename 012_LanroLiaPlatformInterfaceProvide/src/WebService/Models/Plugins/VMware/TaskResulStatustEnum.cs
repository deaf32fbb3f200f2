/*
 * Outcome of a task, numbered 1 to 3 for Success, Warning and Error. No member has value 0, so an
 * unset value matches none of them.
 */
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware {
  [JsonConverter( typeof( StringEnumConverter ) )]
  public enum TaskResulStatustEnum {
    [EnumMember( Value = "Success" )]
    SuccessEnum = 1,
    [EnumMember( Value = "Warning" )]
    WarningEnum = 2,
    [EnumMember( Value = "Error" )]
    ErrorEnum = 3
  }
}
