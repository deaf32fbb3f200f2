/*
 * Sidebar sections of the UI. Each member carries a VisibleMember key of the form IDS_SIDEBARTYPE_
 * followed by its own name. Its JSON name equals the identifier, so serialized values are
 * upper-case, such as "TASKS_AND_EVENTS".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings {
  [DataContract]
  [JsonConverter(typeof(StringEnumConverter))]
  public enum SidebarType {
    [VisibleMember( "IDS_SIDEBARTYPE_DASHBOARD" )]
    [EnumMember( Value = "DASHBOARD" )]
    DASHBOARD,
    [VisibleMember( "IDS_SIDEBARTYPE_STORAGE" )]
    [EnumMember( Value = "STORAGE" )]
    STORAGE,
    [VisibleMember( "IDS_SIDEBARTYPE_NETWORKING" )]
    [EnumMember( Value = "NETWORKING" )]
    NETWORKING,
    [VisibleMember( "IDS_SIDEBARTYPE_PROACTIVE_SUPPORT" )]
    [EnumMember( Value = "PROACTIVE_SUPPORT" )]
    PROACTIVE_SUPPORT,
    [VisibleMember( "IDS_SIDEBARTYPE_TASKS_AND_EVENTS" )]
    [EnumMember( Value = "TASKS_AND_EVENTS" )]
    TASKS_AND_EVENTS
  }
}
