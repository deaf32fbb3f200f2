using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// Outcome of the checks made before a VMFS datastore is created on a virtual disk.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum EGetPrecreateDatastoreResult
{
    SUCCESSFUL = 0,
    FAILED,
    NODES_NOT_SPECIFIED,
    PLUGIN_DISABLED,
    PLUGIN_NOT_FOUND,
    PLUGIN_INSTALLED_ON_DIFFERENT_VCENETERS,
    VCENTER_UNAVAILABLE,
    NO_VALID_NET_INTERFACE,
    NO_VALID_IPV4_INTERFACE,
    DHCP_INTERFACE
}
