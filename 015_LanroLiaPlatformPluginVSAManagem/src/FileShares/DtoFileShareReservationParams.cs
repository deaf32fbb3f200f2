/*
 * Request to reserve a file share by node and code; ReservationType defaults to UpdateAction, the
 * only kind defined.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public class DtoFileShareReservationParams : DtoBase
{
    public string NodeId { get; set; } = string.Empty;
    public virtual DtoFileShareReservationType ReservationType { get; set; }
    public string ReservationCode { get; set; } = string.Empty;
    public DtoFileShareType FileShareType { get; set; }
}
