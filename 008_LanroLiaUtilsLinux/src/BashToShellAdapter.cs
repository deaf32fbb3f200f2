using System;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using LanroLia.Common.Log;

namespace LanroLia.Utils.Linux
{
    /// <summary>
    /// Runs shell commands: through "bash -c" (the Bash methods) or as a program with its arguments.
    /// </summary>
    public static class BashToShellAdapter
    {
        private const string Bash = "bash";

        private static readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// Runs the command through bash and returns its output; throws <see cref="ShellCommandException"/> when it
        /// cannot run, runs over the timeout or, with throwOnError, exits with a non-zero code.
        /// </summary>
        public static string ExecuteBashCommandErrorCheck(string command, out int exitCode, out string errorMessage, bool throwOnError = false, int? timeoutMs = null)
        {
            var result = Run(new ShellCommand(Bash, new[] { "-c", command }, ToTimeout(timeoutMs)), throwOnError);
            exitCode = result.ExitCode;
            errorMessage = result.Error;
            return result.Output;
        }

        public static Task<ShellCommand> ExecuteBashCommandErrorCheckAsync(string command, int? timeoutMs = null)
        {
            return new ShellCommand(Bash, new[] { "-c", command }, ToTimeout(timeoutMs)).ExecuteAsync();
        }

        public static async Task<ShellCommandResult> ExecuteBashCommandAsync(string command)
        {
            var result = await ExecuteBashCommandErrorCheckAsync(command);
            return new ShellCommandResult(result.ExitCode, result.Output, result.Error);
        }

        public static void ExecuteBashCommand(string command, out int exitCode, out string errorMessage)
        {
            ExecuteBashCommandErrorCheck(command, out exitCode, out errorMessage);
        }

        /// <summary>
        /// Runs the command through bash; a non-zero exit code is logged.
        /// </summary>
        public static void ExecuteBashCommand(string command, int? timeoutMs = null)
        {
            ExecuteBashCommandErrorCheck(command, out var exitCode, out var errorMessage, false, timeoutMs);
            if (exitCode != 0)
            {
                _logger.Error($"Command '{command}' failed [Exit code: {exitCode}, Error: '{errorMessage}']");
            }
        }

        public static string ExecuteBashCommandWithRedirectOutput(string command)
        {
            return ExecuteBashCommandErrorCheck(command, out _, out _);
        }

        /// <summary>
        /// Runs the program named by the first word of the command with the command's other words and the given
        /// arguments, and returns its output without the trailing newline.
        /// </summary>
        public static string ExecuteCommandErrorCheck(string command, out int exitCode, out string errorMessage, params string[] arguments)
        {
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var result = Run(new ShellCommand(words[0], words.Skip(1).Concat(arguments ?? Array.Empty<string>())), false);
            exitCode = result.ExitCode;
            errorMessage = result.Error;
            return result.Output?.TrimEnd('\n');
        }

        public static string ExecuteCommandWithRedirectOutput(string command)
        {
            return ExecuteCommandErrorCheck(command, out _, out _);
        }

        private static ShellCommand Run(ShellCommand command, bool throwOnError)
        {
            var result = command.Execute();
            if (throwOnError && result.ExitCode != 0)
            {
                throw new ShellCommandFailedException(result, $"'{result.CommandText}' exited with code {result.ExitCode}: {result.Error}");
            }
            return result;
        }

        private static TimeSpan? ToTimeout(int? timeoutMs)
        {
            return timeoutMs.HasValue ? TimeSpan.FromMilliseconds(timeoutMs.Value) : null;
        }
    }

    /// <summary>
    /// The bash methods of <see cref="BashToShellAdapter"/> under their other name; the timeout is in seconds.
    /// </summary>
    public static class BashHelper
    {
        public static void ExecuteBashCommand(string command, int timeoutSec)
        {
            BashToShellAdapter.ExecuteBashCommand(command, timeoutSec * 1000);
        }

        public static void ExecuteBashCommand(string command)
        {
            BashToShellAdapter.ExecuteBashCommand(command);
        }

        public static string ExecuteBashCommandWithRedirectOutput(string command)
        {
            return BashToShellAdapter.ExecuteBashCommandWithRedirectOutput(command);
        }
    }
}
