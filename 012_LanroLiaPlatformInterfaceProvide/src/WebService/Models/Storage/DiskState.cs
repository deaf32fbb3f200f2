/*
 * Disk state values written as their EnumMember strings. The single member, CheckState, is written
 * as "checkState" and carries a VisibleMember display key.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Storage;

/// <summary>
/// The disk state type
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum DiskState
{
    [VisibleMember("IDS_PHYSICAL_DISKS_CHECK_STATE")]
    [EnumMember(Value = "checkState")]
    CheckState = 0
}
