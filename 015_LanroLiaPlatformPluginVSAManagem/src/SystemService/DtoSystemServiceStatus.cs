namespace LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;

/// <summary>
/// Unknown is 0 and the default value.
/// </summary>
public enum DtoSystemServiceStatus
{
    Unknown = 0,
    Running = 1,
    Stopped = 2,
    Stopping = 3,
    Starting = 4,
    Restarting = 5,
    Misconfigured = 6,
}
