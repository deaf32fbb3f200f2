using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoServiceHostSettings.
/// </summary>
[DataContract, Serializable]
public class ServiceHostSettingsModel
{
    [DataMember(Name = "version")]
    public string Version { get; set; }

    [DataMember(Name = "build")]
    public string Build { get; set; }
}
