/*
 * Changes a file-share user's login and password on a node; NodeId and NewLogin start null.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public class DtoFileShareUserChangeParams : DtoBase
{
    public string NodeId { get; set; }
    public string Login { get; set; } = string.Empty;
    public string NewLogin { get; set; }
    public string NewPassword { get; set; } = string.Empty;
}
