using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoUpdateDataConfig.
/// </summary>
[DataContract, Serializable]
public class UpdateDataConfig
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
