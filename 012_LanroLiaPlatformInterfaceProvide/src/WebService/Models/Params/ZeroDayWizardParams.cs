/*
 * Request body for an initial setup wizard on one node, bundling administrator login, time zone
 * and host network options; only nodeId is marked required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class ZeroDayWizardParams
  {
    [Required]
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "administrationLoginOptions")]
    public AdministrationLoginParams AdministrationLoginParams { get; set; }

    /// <summary>
    /// JSON keys differ from property names here, e.g. timeZoneOptions maps to TimeZoneConfig.
    /// </summary>
    [DataMember(Name = "timeZoneOptions")]
    public HostTimeZoneConfig TimeZoneConfig { get; set; }

    [DataMember(Name = "hostNetworkOptions")]
    public HostNetworkSettingsConfig HostNetworkSettingsConfig { get; set; }
  }
}
