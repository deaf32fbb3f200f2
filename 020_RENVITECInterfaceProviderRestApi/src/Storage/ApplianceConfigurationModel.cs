using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoApplianceConfiguration.
/// </summary>
[DataContract, Serializable]
public class ApplianceConfigurationModel
{
    [DataMember(Name = "version")]
    public string Version { get; set; }
}
