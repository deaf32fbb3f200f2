/*
 * Wraps a list of log records under the members key; Members stays null when that key is absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware
{
  [DataContract]
  public class LogRecordCollectionModel
  {
    [DataMember(Name = "members")]
    public List<LogRecordModel> Members { get; set; }
  }
}
