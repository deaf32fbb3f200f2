using System.Text.Json.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO;

/// <summary>
/// Represents the new status value for a LanroLia progress.
/// </summary>
public class DtoUpdateProgress : DtoBase
{
    /// <summary>
    /// Percentage completed for the action
    /// </summary>
    public int PercentComplete { get; set; }

    /// <summary>
    /// The current progress state value
    /// </summary>
    public ProgressState State { get; set; }

    /// <summary>
    /// The current progress status value
    /// </summary>
    public ProgressStatus Status { get; set; }
}

/// <summary>
/// Without this converter, System.Text.Json writes the state as its number; with it the JSON
/// carries "InProgress" or "Complete", so renaming a member changes the wire value.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProgressState
{
    InProgress,
    Complete
}

/// <summary>
/// Serialized as its name, so "Success", "Warning" or "Error" appears in JSON and renaming members
/// breaks readers.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ProgressStatus
{
    Success,
    Warning,
    Error
}
