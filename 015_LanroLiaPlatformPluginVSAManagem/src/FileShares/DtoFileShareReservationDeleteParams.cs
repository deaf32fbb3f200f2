/*
 * Parameters for removing a file-share reservation, named by node and reservation code; the
 * strings default to empty and the type to SMB.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public class DtoFileShareReservationDeleteParams : DtoBase
{
    public string NodeId { get; set; } = string.Empty;
    public string ReservationCode { get; set; } = string.Empty;
    public DtoFileShareType FileShareType { get; set; }
}
