/*
 * Carries a node ID, an existing login, and the new login and password meant to replace it.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares
{
    public class DtoUserChangeSMB : DtoBase
    {
		public string NodeId { get; set; }
		public  string Login { get; set; }
		public string NewLogin { get; set; }
		public string NewPassword { get; set; }
	}
}
