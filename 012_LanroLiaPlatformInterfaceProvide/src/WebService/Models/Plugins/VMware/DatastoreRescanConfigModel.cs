using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware
{
  /// <summary>
  /// Body of the vCenter plugin's datastore rescan request.
  /// </summary>
  [DataContract]
  public class DatastoreRescanConfigModel
  {
    [DataMember(Name = "rescanType")]
    public EDatastoreRescanType RescanType { get; set; }
  }
}
