/*
 * Creates a file-share user on a node from a login and password; NodeId starts null.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public class DtoFileShareUserCreateParams : DtoBase
{
    public string NodeId { get; set; }
    public string Login { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}
