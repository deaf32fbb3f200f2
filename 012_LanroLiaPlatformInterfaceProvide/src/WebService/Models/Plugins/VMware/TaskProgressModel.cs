/*
 * Progress of a VMware plugin task: collected log records, an estimated time as text, percent
 * complete and the current operation name.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware
{
  [DataContract]
  public class TaskProgressModel
  {
    [DataMember(Name = "logRecords")]
    public LogRecordCollectionModel LogRecords { get; set; }

    [DataMember(Name = "timeEstimated")]
    public string TimeEstimated { get; set; }

    /// <summary>
    /// Nothing in this class bounds the value to the 0 to 100 range.
    /// </summary>
    [Required]
    [DataMember(Name = "percentComplete")]
    public int PercentComplete { get; set; }

    [DataMember(Name = "currentOperation")]
    public string CurrentOperation { get; set; }
  }
}
