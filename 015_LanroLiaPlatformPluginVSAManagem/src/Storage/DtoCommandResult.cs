/*
 * Holds the result of running a command: an exit code plus the captured standard output and
 * standard error text.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoCommandResult : DtoBase
    {
        public DtoCommandResult() : base()
        {
        }
        /// <summary>
        /// Chains to the parameterless constructor so that base setup runs before the three values
        /// are assigned.
        /// </summary>
        public DtoCommandResult(int exitCode, string stdOut, string stdError) : this()
        {
            ExitCode = exitCode;
            StdError = stdError;
            StdOut = stdOut;
        }

        public int ExitCode { get; set; }
        public string StdOut { get; set; }
        public string StdError { get; set; }
    }
}
