using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

/// <summary>User role type</summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum RoleType
{
    /// <summary>Global administrator (has full access to all objects and actions)</summary>
    [EnumMember(Value = "globalAdmin")]
    GlobalAdministrator,

    /// <summary>Console user (has limited access)</summary>
    [EnumMember(Value = "consoleUser")]
    ConsoleUser,

    /// <summary>Cyleno Service (has access to VSS Repository)</summary>
    [EnumMember(Value = "cylenoService")]
    CylenoService
}
