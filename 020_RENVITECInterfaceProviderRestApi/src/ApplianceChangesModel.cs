/*
 * Reports which appliance settings changed: each bool flag marks one change, and only the
 * management interface has a string value alongside its flag.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoApplianceChanges.
/// </summary>
[DataContract, Serializable]
public class ApplianceChangesModel
{
    [DataMember(Name = "managementInterfaceChanged")]
    public bool ManagementInterfaceChanged { get; set; }

    [DataMember(Name = "managementInterface")]
    public string ManagementInterface { get; set; }

    [DataMember(Name = "applianceNameChanged")]
    public bool ApplianceNameChanged { get; set; }

    [DataMember(Name = "timeZoneChanged")]
    public bool TimeZoneChanged { get; set; }
}
