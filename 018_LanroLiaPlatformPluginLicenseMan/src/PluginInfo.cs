/*
 * Fixed identity for the license manager plugin, given as a GUID string, a name and a description.
 */
namespace LanroLia.Platform.Plugin.LicenseManager.DTO
{
	public class PluginInfo
	{
		public const string PluginUid = "A1C21C60-1D40-4482-BB6D-6C3F9E831AC1";
		public const string PluginName = "LicenseManagerPlugin";
		public const string PluginDescription = "LicenseManager core plug-in for LanroLia platform";
	}
}
