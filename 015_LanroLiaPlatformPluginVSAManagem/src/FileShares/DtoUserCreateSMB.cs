/*
 * Carries the node ID, login and password for creating one user.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares
{
    public class DtoUserCreateSMB : DtoBase
    {
		public string  NodeId { get; set; }
		public string  Login { get; set; }
		public string  Password { get; set; }
	}
}
