using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace LanroLia.Utils.Linux
{
    /// <summary>
    /// One run of a program: what ran, how it ended and what it wrote.
    /// </summary>
    public class ShellCommand
    {
        private readonly List<string> _inputs = new List<string>();
        private readonly bool _throwOnError;

        public ShellCommand(string commandText, IEnumerable<string> arguments, TimeSpan? timeout = null, bool throwOnError = false)
        {
            CommandText = commandText;
            Arguments = arguments?.ToArray() ?? Array.Empty<string>();
            CommandTimeout = timeout ?? System.Threading.Timeout.InfiniteTimeSpan;
            _throwOnError = throwOnError;
        }

        public string CommandText { get; }

        public string[] Arguments { get; }

        public TimeSpan CommandTimeout { get; }

        public int ExitCode { get; private set; }

        public string Output { get; private set; } = string.Empty;

        public string Error { get; private set; } = string.Empty;

        public TimeSpan ExecutionTime { get; private set; }

        /// <summary>
        /// Text written to the program's standard input, in the order added; a null text is skipped.
        /// </summary>
        public void AddInput(string input)
        {
            if (input != null)
            {
                _inputs.Add(input);
            }
        }

        public void AddInputs(IEnumerable<string> inputs)
        {
            foreach (var input in inputs)
            {
                AddInput(input);
            }
        }

        public string GetFullCommandText()
        {
            return string.Join(" ", new[] { CommandText }.Concat(Arguments));
        }

        public ShellCommand Execute()
        {
            return ExecuteAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs the program and waits for it; throws <see cref="ShellCommandException"/> when it cannot start or
        /// runs over its timeout (it is then killed), and <see cref="ShellCommandFailedException"/> when it exits
        /// with a non-zero code and was created to throw on errors.
        /// </summary>
        public async Task<ShellCommand> ExecuteAsync()
        {
            var startInfo = new ProcessStartInfo(CommandText)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = _inputs.Count > 0,
                UseShellExecute = false
            };
            foreach (var argument in Arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }

            var stopwatch = Stopwatch.StartNew();
            using var process = new Process { StartInfo = startInfo };
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                throw new ShellCommandException(this, $"Failed to start '{CommandText}': {ex.Message}", ex);
            }

            foreach (var input in _inputs)
            {
                await process.StandardInput.WriteAsync(input);
            }
            if (_inputs.Count > 0)
            {
                process.StandardInput.Close();
            }

            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            var exited = process.WaitForExitAsync();
            if (await System.Threading.Tasks.Task.WhenAny(exited, System.Threading.Tasks.Task.Delay(CommandTimeout)) != exited)
            {
                process.Kill(true);
                ExecutionTime = stopwatch.Elapsed;
                throw new ShellCommandException(this, $"'{CommandText}' did not finish within {CommandTimeout.TotalSeconds} sec.");
            }

            Output = await output;
            Error = await error;
            ExitCode = process.ExitCode;
            ExecutionTime = stopwatch.Elapsed;
            if (_throwOnError && ExitCode != 0)
            {
                throw new ShellCommandFailedException(this, $"'{GetFullCommandText()}' exited with code {ExitCode}: {Error}");
            }
            return this;
        }
    }

    public class ShellCommandException : Exception
    {
        public ShellCommandException(ShellCommand command, string message, Exception innerException = null)
            : base(message, innerException)
        {
            Command = command;
        }

        public ShellCommand Command { get; }
    }

    /// <summary>
    /// The program ran and exited with a non-zero code.
    /// </summary>
    public class ShellCommandFailedException : ShellCommandException
    {
        public ShellCommandFailedException(ShellCommand command, string message)
            : base(command, message)
        {
        }
    }

    /// <summary>
    /// Creates and runs programs.
    /// </summary>
    public static class ShellHelper
    {
        /// <summary>
        /// Runs the program with the arguments and returns the finished command.
        /// </summary>
        public static ShellCommand ExecuteCommand(string program, TimeSpan timeout, bool throwOnError, bool logCommand, params string[] arguments)
        {
            return Log(new ShellCommand(program, arguments, timeout, throwOnError), logCommand).Execute();
        }

        /// <summary>
        /// A bash session that is given the command text on its standard input, followed by the inputs added
        /// to it; it runs when executed.
        /// </summary>
        public static ShellCommand CreateBashCommand(string commandText, TimeSpan timeout, bool throwOnError, bool logCommand)
        {
            var command = Log(new ShellCommand("bash", null, timeout, throwOnError), logCommand);
            command.AddInput(commandText);
            return command;
        }

        private static ShellCommand Log(ShellCommand command, bool logCommand)
        {
            if (logCommand)
            {
                LanroLia.Common.Log.PlatformLogManager.GetDefaultLogger().Debug($"Shell command: '{command.GetFullCommandText()}'");
            }
            return command;
        }
    }

    /// <summary>
    /// The output and error output of a command.
    /// </summary>
    public class ShellCommandResult
    {
        public ShellCommandResult(int exitCode, string result, string errorMessage)
        {
            ExitCode = exitCode;
            Result = result;
            ErrorMessage = errorMessage;
        }

        public int ExitCode { get; }

        public string Result { get; }

        public string ErrorMessage { get; }
    }
}
