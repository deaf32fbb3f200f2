/*
 * Holds the outcome of a command: its exit code and the text captured from standard output and
 * standard error.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models
{
    /// <summary>
    /// Class CommandResult.
    /// </summary>

    public class CommandResult
    {
        public int ExitCode { get; set; }
        public string StdOut { get; set; }
        public string StdError { get; set; }
                
        public CommandResult()
        {
        }

        /// <summary>
        /// Arguments go in the order exit code, stdout, stderr.
        /// </summary>
        public CommandResult(int exitCode, string stdOut,
            string stdError)
        {
            this.ExitCode = exitCode;
            this.StdError = stdError;
            this.StdOut = stdOut;
        }
    }
}
