using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware
{
  /// <summary>
  /// Remote task as shown to the vCenter plugin: identity, progress, result and timing.
  /// </summary>
  [DataContract]
  public class VCenterPluginRemoteTaskModel
  {
    /// <summary>
    /// Values start at 1, so 0 is not a named state; the State property is nullable and stays null
    /// when unset.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StateEnum
    {
      /// <summary>
      /// Enum InProgressEnum for "InProgress".
      /// </summary>
      [EnumMember(Value = "InProgress")]
      InProgressEnum = 1,

      /// <summary>
      /// Enum CompleteEnum for "Complete".
      /// </summary>
      [EnumMember(Value = "Complete")]
      CompleteEnum = 2
    }

    /// <summary>
    /// Gets or Sets Id.
    /// </summary>
    [DataMember(Name = "id", IsRequired = false)]
    public virtual string Id { get; set; }

    /// <summary>
    /// Virtual, like Id and Description, so subclasses can override the identity fields.
    /// </summary>
    [DataMember(Name = "name", IsRequired = false)]
    public virtual string Name { get; set; }

    [DataMember(Name = "description", IsRequired = false)]
    public virtual string Description { get; set; }

    /// <summary>
    /// Gets or Sets Progress.
    /// </summary>
    [DataMember(Name = "progress", IsRequired = false)]
    public TaskProgressModel Progress { get; set; }

    /// <summary>
    /// Gets or Sets Result.
    /// </summary>
    [DataMember(Name = "result", IsRequired = false)]
    public TaskResultModel Result { get; set; }

    /// <summary>
    /// Gets or Sets State.
    /// </summary>
    [DataMember(Name = "state", IsRequired = false)]
    public StateEnum? State { get; set; }

    /// <summary>
    /// Gets or Sets StartTime.
    /// </summary>
    [DataMember(Name = "startTime", IsRequired = false)]
    public DateTime StartTime { get; set; }

    /// <summary>
    /// Gets or Sets FinishTime.
    /// </summary>
    [DataMember(Name = "finishTime", IsRequired = false)]
    public DateTime? FinishTime { get; set; }

    /// <summary>
    /// Gets or Sets Duration.
    /// </summary>
    [DataMember(Name = "duration", IsRequired = false)]
    public double Duration { get; set; }
  }
}
