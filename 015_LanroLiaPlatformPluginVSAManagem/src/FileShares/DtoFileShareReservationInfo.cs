/*
 * Describes an existing file-share reservation: its node, reservation type, code, share type and
 * expiry time.
 */
using System;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

[DataContract]
public class DtoFileShareReservationInfo : DtoBase
{
    public string NodeId { get; set; }
    public virtual DtoFileShareReservationType ReservationType { get; set; }
    public string ReservationCode { get; set; }
    public DtoFileShareType FileShareType { get; set; }
    /// <summary>
    /// When unset, this is DateTime.MinValue.
    /// </summary>
    public DateTime ExpirationDatTime { get; set; }
}
