using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareReservationInfo.
/// </summary>
[DataContract, Serializable]
public class FileShareReservationInfo
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "reservationType")]
    public virtual FileShareReservationType ReservationType { get; set; }

    [DataMember(Name = "reservationCode")]
    public string ReservationCode { get; set; }

    [DataMember(Name = "fileShareType")]
    public FileShareType FileShareType { get; set; }

    [DataMember(Name = "expirationDatTime")]
    public DateTime ExpirationDatTime { get; set; }
}
