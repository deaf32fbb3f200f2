/*
 * Describes the vCenter plugin integration as JSON: whether the plugin is enabled, the endpoints
 * and URLs used to set it up and reach it, and nested plugin details.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration
{
  [DataContract]
  public class VCenterPluginIntegrationInfo
  {
    [Required]
    [DataMember(Name = "pluginEnabled")]
    public bool PluginEnabled { get; set; }

    [DataMember(Name = "pluginSetupEndpoint")]
    public string PluginSetupEndpoint { get; set; }

    [DataMember(Name = "pluginSetupWizardUrl")]
    public string PluginSetupWizardUrl { get; set; }

    [DataMember(Name = "vCenterPluginPageUrl")]
    public string VCenterPluginPageUrl { get; set; }

    [DataMember(Name = "pluginEndpoint")]
    public string PluginEndpoint { get; set; }

    /// <summary>
    /// Nested plugin details, left null when the key is absent.
    /// </summary>
    [DataMember(Name = "pluginInfo")]
    public VCenterPluginInfo PluginInfo { get; set; }
  }
}
