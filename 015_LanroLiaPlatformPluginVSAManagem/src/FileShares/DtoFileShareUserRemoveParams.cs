/*
 * Removes a file-share user by login on a node; CleanGroup defaults to false.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public class DtoFileShareUserRemoveParams : DtoBase
{
    public string NodeId { get; set; }
    public string Login { get; set; } = string.Empty;
    public bool CleanGroup { get; set; }
}
