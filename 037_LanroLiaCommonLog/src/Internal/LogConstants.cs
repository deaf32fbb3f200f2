namespace LanroLia.Common.Log.Internal;

/// <summary>
/// Contains application log constants.
/// </summary>
internal static class LogConstants
{
    /// <summary>
    /// The minimum length of one line log limit.
    /// </summary>
    public static readonly int MinOneLineMessageLen = 80;

    /// <summary>
    /// The default length of one line log limit.
    /// </summary>
    public static readonly int DefaultOneLineMessageLen = 256;

    /// <summary>
    /// True if JSON property name should be quoted; otherwise False.
    /// </summary>
    public static readonly bool QuoteName = false;

    /// <summary>
    /// The quote character for JSON property names.
    /// </summary>
    public static readonly char QuoteChar = '\'';

    /// <summary>
    /// The indentation length.
    /// </summary>
    public static readonly int Indentation = 2;

    /// <summary>
    /// The character of indentation custom implementation.
    /// </summary>
    public static readonly char IndentChar = ' ';

    /// <summary>
    /// The string of indentation custom implementation.
    /// </summary>
    public static readonly string IndentTab = new(IndentChar, Indentation);

    /// <summary>
    /// The text to substitute in place of sensitive data.
    /// </summary>
    public static readonly string SensitiveDataPlaceholder = "*****";

    /// <summary>
    /// Forces formatting log message as JSON.
    /// </summary>
    public static readonly string FormatAsJson = "@";

    /// <summary>
    /// Specifies a log property name to use as a trace identifier.
    /// </summary>
    public static readonly string TraceIdKey = "__trace-id__";
}
