/*
 * Carries what is needed to add an appliance to this one; the DataMember names set the JSON keys,
 * so they are written in camelCase.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoAddAppliance.
/// </summary>
[DataContract, Serializable]
public class AddAppliance
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "ip")]
    public string Ip { get; set; }

    [DataMember(Name = "username")]
    public string Username { get; set; }

    [DataMember(Name = "certificate")]
    public string Certificate { get; set; }

    /// <summary>
    /// Serialized under the key "sShPublicKey" with this exact casing.
    /// </summary>
    [DataMember(Name = "sShPublicKey")]
    public string SShPublicKey { get; set; }
}
