/*
 * Serializable report of an installed plugin: its status and version, the server's primary IP,
 * alternate IPs and FQDN, an FQDN preference flag and the plugin URL.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration
{
  /// <summary>
  /// State and vCenter address of the installed vCenter plugin (DtoVCenterPluginInfo).
  /// </summary>
  [DataContract]
  public class VCenterPluginInfo
  {
    [DataMember(Name = "status")]
    public EVCenterPluginStatus Status { get; set; }

    [DataMember(Name = "version")]
    public string Version { get; set; }

    [DataMember(Name = "vCenterIp")]
    public string VCenterIp { get; set; }

    /// <summary>
    /// Serialized as a JSON array, kept apart from the single primary address in VCenterIp.
    /// </summary>
    [DataMember(Name = "vCenterAltIP")]
    public string[] VCenterAltIP { get; set; }

    [DataMember(Name = "vCenterFQDN")]
    public string VCenterFQDN { get; set; }

    [DataMember(Name = "vCenterPreferFqdn")]
    public bool VCenterPreferFqdn { get; set; }

    [DataMember(Name = "vCenterPluginUrl")]
    public string VCenterPluginUrl { get; set; }
  }
}
