/*
 * Describes an SMB user on a node: login, full name and role, which defaults to User.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

public class DtoUserInfoSMB : DtoBase
{
    public string NodeId { get; set; }
    public string UserLogin { get; set; }
    public string FullName { get; set; }
    
    public DtoUserRoleSMB UserRole { get; set; }
}
