using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareReservationInfo; a model, so a task's result (the reservation made) is answered in this form.
/// </summary>
[DataContract, Serializable]
public class FileShareReservationInfo : ModelBase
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
