/*
 * Carries the node ID and login for removing one user.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares
{
    public class DtoUserRemoveSMB : DtoBase
    {
		public string NodeId { get; set; }
		public string Login { get; set; }
	}
}
