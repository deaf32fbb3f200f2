using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware
{
  /// <summary>
  /// iSCSI details for a virtual device: portal addresses, target IQN and serial.
  /// </summary>
  [DataContract]
  public class VirtualDeviceModel
  {
    /// <summary>
    /// Gets or Sets IscsiAddress.
    /// </summary>
    [DataMember(Name = "iscsiAddress", IsRequired = false)]
    public string[] IscsiAddress { get; set; }

    /// <summary>
    /// Gets or Sets TargetIqn.
    /// </summary>
    [DataMember(Name = "targetIqn", IsRequired = false)]
    public string TargetIqn { get; set; }

    /// <summary>
    /// Gets or Sets DeviceSerial.
    /// </summary>
    [DataMember(Name = "deviceSerial", IsRequired = false)]
    public string DeviceSerial { get; set; }
  }
}
