using System;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.ServiceManagement;

/// <summary>
/// Defines exception fired when a command execution was performed with error
/// </summary>
public class ProcessInvocationException : Exception
{
    /// <summary>
    /// Gets or sets an exit code of an executed command
    /// </summary>
    public int ExitCode { get; set; }

    /// <summary>
    /// Gets or sets an error text if the exit code is non-zero
    /// </summary>
    public string ErrorText { get; set; }

    /// <summary>
    /// Define a specialized exception
    /// </summary>
    /// <param name="message">Exception message</param>
    /// <param name="exitCode">Exit code of an executed command</param>
    /// <param name="errorText">Error text if the exit code was non-zero</param>
    public ProcessInvocationException(string message, int exitCode, string errorText) : base(message)
    {
        // Exit code and error text are kept apart from the message so callers can report a
        // command's exit status and its error output separately.
        ExitCode = exitCode;
        ErrorText = errorText;
    }
}
