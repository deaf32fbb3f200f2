using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoVersionData.
/// </summary>
[DataContract, Serializable]
public class Packages
{
    [DataMember(Name = "availableVersion")]
    public string AvailableVersion { get; set; }
}
