/*
 * Carries a command's exit code and captured output. ScriptResultHandler treats exit code 0 as
 * success and any other code as failure.
 */
namespace Spdk.Client.CommandExecutor;

public class CommandResult
{
    public int ExitCode { get; set; }
    public string StdOut { get; set; }
    public string StdError { get; set; }
    public CommandResult() { }

    public CommandResult(int exitCode, string stdOut, string stdError)
    {
        ExitCode = exitCode;
        StdError = stdError;
        StdOut = stdOut;
    }
}
