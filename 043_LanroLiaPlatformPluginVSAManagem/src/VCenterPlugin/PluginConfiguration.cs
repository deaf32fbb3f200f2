/*
 * Carries the plugin's enabled flag and its setup, wizard and service endpoint strings, plus two
 * constant configuration names, Integration and VCenter.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin
{
    class PluginConfiguration
    {
        public bool PluginEnabled { get; set; }

        public string PluginSetupEndpoint { get; set; } = string.Empty;
        public string PluginSetupWizardUrl { get; set; } = string.Empty;
        public string PluginEndpoint { get; set; } = string.Empty;
    }
    internal class ConfigIntegrationConstants
    {
        public const string IntegrationSection = "Integration";
        public const string VCenter = "VCenter";
    }
}
