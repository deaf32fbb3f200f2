namespace LanroLia.Common.Log.Internal;

/// <summary>
/// Represents general log settings.
/// </summary>
internal static class GeneralLogSettings
{
    /// <summary>
    /// Gets or sets the flag that determines whether sensitive data must be displayed in log or not.
    /// </summary>
    public static bool ShowSensitiveData { get; set; }

    /// <summary>
    /// Gets or sets the maximum length of one line log.
    /// </summary>
    public static int MaxOneLineMessageLen { get; set; } = LogConstants.DefaultOneLineMessageLen;
}
