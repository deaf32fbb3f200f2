using System;
using System.Text;
using NLog.Layouts;

namespace LanroLia.Common.Log.Internal;

/// <summary>
/// Represents log captions.
/// </summary>
internal static class LogCaptions
{
    private const int CaptionWidth = 90;
    private const char DelimiterChar = '-';
    /// <summary>
    /// Local time in the round-trip "O" format, evaluated by NLog when the layout is rendered.
    /// </summary>
    private const string DateLayoutRenderer = "${date:format=O:universalTime=False}";
    private const string LoggingStartedLayout = $"Logging started on {DateLayoutRenderer}";
    private const string LoggingFinishedLayout = $"Logging finished on {DateLayoutRenderer}";

    /// <summary>
    /// Gets the log header caption.
    /// </summary>
    /// <returns>
    /// The caption of a log file's header.
    /// </returns>
    public static string GetHeader(bool evaluate)
    {
        var builder = new StringBuilder(4096);
        string header;

        try
        {
            BuildLogHeader(builder);
        }
        catch (Exception exc)
        {
            // Partial content is discarded and replaced with the error version. If GetCaption
            // itself failed, this call fails again.
            builder.Clear();
            BuildLogHeader(builder, exc);
        }

        header = builder.ToString();
        // With evaluate false the NLog layout markers stay in the text so NLog can render them
        // later, e.g. once per file.
        return evaluate ? SimpleLayout.Evaluate(header) : header;
    }

    /// <summary>
    /// Gets the log footer caption.
    /// </summary>
    /// <returns>
    /// The caption of a log file's footer.
    /// </returns>
    public static string GetFooter(bool evaluate)
    {
        // Centred on the evaluated text width, while still holding the raw layout.
        string footer = GetCaption(LoggingFinishedLayout);
        return evaluate ? SimpleLayout.Evaluate(footer) : footer;
    }

    /// <summary>
    /// Gets the log caption by <paramref name="layout"/> evaluation.
    /// </summary>
    /// <param name="layout">The layout renderer to evaluate.</param>
    /// <returns>
    /// The log caption text.
    /// </returns>
    private static string GetCaption(string layout)
    {
        string text = SimpleLayout.Evaluate(layout);
        // Width is measured on evaluated text but the raw layout is appended, so the line is
        // centred only when both render at the same length.
        int startDelimiterLength = (CaptionWidth - text.Length) / 2;
        // E.g. 45 characters: start is (90-45)/2 = 22 and end 23, giving 90 in total. Text over 90
        // makes the counts negative and Append throws.
        int endDelimiterLength = startDelimiterLength + (text.Length % 2);
        var builder = new StringBuilder(180);

        builder.Append('-', startDelimiterLength);

        builder.Append(layout);
        builder.Append('-', endDelimiterLength);

        return builder.ToString();
    }

    /// <summary>
    /// Gets the log delimiter text.
    /// </summary>
    /// <returns>
    /// A string containing only <see cref="DelimiterChar"/> characters.
    /// </returns>
    private static string GetDelimiter()
    {
        return new string(DelimiterChar, CaptionWidth);
    }

    /// <summary>
    /// Builds the log header text.
    /// </summary>
    /// <param name="sb">The target <see cref="StringBuilder"/>.</param>
    private static void BuildLogHeader(StringBuilder sb)
    {
        string caption = GetCaption(LoggingStartedLayout);
        string delimiter = GetDelimiter();
        var headerBuilder = new LogHeaderBuilder();

        sb.AppendLine(caption);
        headerBuilder.Fill(sb, delimiter);
        sb.Append(delimiter);
    }

    /// <summary>
    /// Builds the log header text on failure.
    /// </summary>
    /// <param name="sb">The target <see cref="StringBuilder"/>.</param>
    /// <param name="exc">The exception occurred on log initializing.</param>
    private static void BuildLogHeader(StringBuilder sb, Exception exc)
    {
        string caption = GetCaption(LoggingStartedLayout);
        string delimiter = GetDelimiter();

        sb.AppendLine(caption);
        sb.Append("Message:").AppendLine(exc.Message);
        sb.AppendLine("StackTrace:").AppendLine(exc.StackTrace);
        sb.Append(delimiter);
    }
}
