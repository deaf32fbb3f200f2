/*
 * Names the plugin's folder constants and finds the directory holding the running assembly, or an
 * empty string when it has none.
 */
namespace LanroLia.Platform.Plugin.VSAManagement
{
    internal class PluginGlobalSettings
    {
        public const string PluginParentFolder = "PlatformPlugins";
        public const string PluginFolder = "VSAManagement";

        public static string GetAbsolutePath()
        {
            return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? string.Empty;
        }
    }
}
