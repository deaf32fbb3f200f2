/*
 * Carries the outcome of a license removal as a success flag and a message.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.LicenseManager.DTO
{
	public class DtoRemoveLicenseOperationResult : DtoBase
	{
		public bool Success { get; set; }
		public string Message { get; set; }
	}
}
