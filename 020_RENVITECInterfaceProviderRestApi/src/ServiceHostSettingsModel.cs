using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// Version and build of the service host (DtoServiceHostSettings) and the hypervisor it runs on.
/// </summary>
[DataContract, Serializable]
public class ServiceHostSettingsModel : ModelObject
{
    [DataMember(Name = "version")]
    public string Version { get; set; }

    [DataMember(Name = "build")]
    public string Build { get; set; }

    [DataMember(Name = "buildDate")]
    public string BuildDate { get; set; }

    [DataMember(Name = "hypervisorType")]
    public HypervisorTypeModel HypervisorType { get; set; }
}
