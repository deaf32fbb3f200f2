/*
 * Describes this node and its service for clients: identity, version and build details,
 * hypervisor, port, service state and a plugin setup endpoint.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

/// <summary>
/// What the management console reports about this node and its service.
/// </summary>
[DataContract, Serializable]
public class EnvironmentInfo
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "title")]
    public string Title { get; set; }

    [DataMember(Name = "version")]
    public string Version { get; set; }

    [DataMember(Name = "build")]
    public string Build { get; set; }

    /// <summary>
    /// The build date travels as a string, not a DateTime, so its format is whatever the sender
    /// wrote.
    /// </summary>
    [DataMember(Name = "buildDate")]
    public string BuildDate { get; set; }

    [DataMember(Name = "hypervisor")]
    public HypervisorTypeModel Hypervisor { get; set; }

    [DataMember(Name = "description")]
    public string Description { get; set; }

    /// <summary>
    /// An int, so 0 is sent if it was never set.
    /// </summary>
    [DataMember(Name = "port")]
    public int Port { get; set; }

    [DataMember(Name = "state")]
    public ServiceState State { get; set; }

    [DataMember(Name = "vCenterPluginSetupEndpoint")]
    public string VCenterPluginSetupEndpoint { get; set; }
}
