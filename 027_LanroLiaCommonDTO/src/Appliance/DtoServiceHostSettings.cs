using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance;

/// <summary>
/// The version and build number of the service host.
/// </summary>
[DataContract]
public class DtoServiceHostSettings : DtoBase
{
    [DataMember]
    public string Version { get; set; }

    [DataMember]
    public string Build { get; set; }
}
