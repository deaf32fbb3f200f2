/*
 * Answer to adding a partner, giving device and serial ids; it is the only appliance model here
 * that derives from ModelObject.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoAddPartnerResultInfo.
/// </summary>
[DataContract, Serializable]
public class AddPartnerResultInfo : ModelObject
{
    [DataMember(Name = "deviceId")]
    public string DeviceId { get; set; }

    [DataMember(Name = "serialId")]
    public string SerialId { get; set; }
}
