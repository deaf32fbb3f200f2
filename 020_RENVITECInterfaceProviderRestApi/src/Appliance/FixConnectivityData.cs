using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoFixConnectivityData.
/// </summary>
[DataContract, Serializable]
public class FixConnectivityData
{
    [DataMember(Name = "nodeIds")]
    public List<string> NodeIds { get; set; }
}
