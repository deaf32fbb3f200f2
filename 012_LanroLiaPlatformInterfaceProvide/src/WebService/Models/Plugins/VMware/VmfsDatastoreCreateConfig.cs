/*
 * Request body for creating a VMFS datastore: volume name, file-system version, the devices to
 * build it on, a multipath flag and whether to generate a unique name.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware
{
  /// <summary>
  /// Body of the vCenter plugin's VMFS datastore creation request.
  /// </summary>
  [DataContract]
  public class VmfsDatastoreCreateConfig
  {
    [DataMember(Name = "volumeName")]
    public string VolumeName { get; set; }

    [DataMember(Name = "version")]
    public EVmfsType Version { get; set; }

    [DataMember(Name = "devices")]
    public VirtualDeviceModel[] Devices { get; set; }

    [DataMember(Name = "isMPIO")]
    public bool IsMPIO { get; set; }

    [DataMember(Name = "generateUniqueName")]
    public bool GenerateUniqueName { get; set; }
  }
}
