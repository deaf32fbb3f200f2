/*
 * Request to release a file-share reservation on a node, naming it by the reservation code that
 * FileShareReservationInfo carries, together with the share type.
 */
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareReservationDeleteParams.
/// </summary>
[DataContract, Serializable]
public class FileShareReservationDeleteParams : ModelObject
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "reservationCode")]
    public string ReservationCode { get; set; }

    [DataMember(Name = "fileShareType")]
    public FileShareType FileShareType { get; set; }
}
