/*
 * Fixed command names for license info, activation and deletion, each equal to its constant's
 * name.
 */
namespace LanroLia.Platform.Plugin.LicenseManager.DTO
{
	public class LicenseManagerPluginCommands
	{
		public const string GetLicenseInfo = "GetLicenseInfo";
		public const string ActivateLicense = "ActivateLicense";
		public const string DeleteLicense = "DeleteLicense";
	}
}
