/*
 * Abstract base for file-share update requests. Node, uid and type pick the share, while the
 * reservation code, name, volume and path are nullable.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public abstract class DtoFileShareUpdateParams : DtoBase
{
    public string NodeId { get; set; } = string.Empty;
    public string FileShareUid { get; set; } = string.Empty;
    public DtoFileShareType FileShareType { get; set; }
    public string? ReservationCode { get; set; }

    public string? FileShareName { get; set; }
    public string? VolumeName { get; set; }
    public string? PathOnVolume { get; set; }
}
