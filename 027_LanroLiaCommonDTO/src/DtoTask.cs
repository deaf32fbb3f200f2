/*
 * Carries a task's name, status, timing, cancel flag, metadata, progress and result as
 * data-contract members. ProgressData and Result are typed object, so they can hold values of any
 * type.
 */
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO;

/// <summary>
/// The transfer form of a platform task.
/// </summary>
[DataContract]
public class DtoTask : DtoBase
{
    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public string Status { get; set; }

    [DataMember]
    public DateTime StartTime { get; set; }

    [DataMember]
    public DateTime FinishTime { get; set; }

    /// <summary>
    /// Duration is its own stored value and is not computed from StartTime and FinishTime.
    /// </summary>
    [DataMember]
    public TimeSpan Duration { get; set; }

    [DataMember]
    public bool IsCancellRequested { get; set; }

    [DataMember]
    public DtoCommandMetadata Metadata { get; set; }

    [DataMember]
    public object ProgressData { get; set; }

    [DataMember]
    public object Result { get; set; }
}
