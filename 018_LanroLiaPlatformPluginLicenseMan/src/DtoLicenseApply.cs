/*
 * Carries a single license as a string, and nothing here checks its format.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.LicenseManager.DTO
{
	public class DtoLicenseApply : DtoBase
	{
		public string License { get; set; }
	}
}
