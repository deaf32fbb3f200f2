/*
 * Runs a command on the local machine through /bin/bash -c, reading standard output and standard
 * error asynchronously into two builders while polling for exit, and returns a CommandResult with
 * the exit code and both texts. A null descriptor or blank command raises SpdkClientException
 * before any process starts. A run longer than 30 seconds kills the process and raises
 * BashCommandTimeoutException. Other failures are rethrown as BashExecuteCommandException.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using NLog;
using Spdk.Client.Exceptions;
using Spdk.Client.Interfaces;
using Spdk.Client.Models;

namespace Spdk.Client.CommandExecutor.Bash
{
    /// <summary>
    /// Implementation ICommandExecutot interface.
    /// Provided a method for executeing bash commands through shell.
    /// </summary>
    public class BashCommandExecutor : ICommandExecutor
    {
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used only to build the timeout exception's TimeSpan. The wait loop checks Timeout in
        /// milliseconds instead, and both stand for 30 seconds.
        /// </summary>
        private const int DefaultCommandTimeoutSec = 30;
        /// <summary>
        /// Initial capacity of each output builder; longer output simply makes the builder grow.
        /// </summary>
        private const int DefaultStringBuffer = 10 * 1024; //10kb
        private const int Timeout = 30 * 1000;

        /// <summary>
        /// Execute a bash command.
        /// </summary>
        public CommandResult Execute(CommandDescriptor commandDescriptor)
        {
            if (commandDescriptor == null)
            {
                throw new SpdkClientException(ClientMessage.COMMAND_DESCRIPTOR_NULL);
            }

            if (string.IsNullOrWhiteSpace(commandDescriptor.Command))
            {
                throw new SpdkClientException(ClientMessage.COMMAND_IS_EMPTY);
            }

            _logger.Debug("Executes bash command: " + Environment.NewLine + commandDescriptor.Command);


            // Command is changed in place on the caller's descriptor. After this call, the
            // descriptor and any exception message hold the doubled-quote form, while the debug
            // log above shows the text as given.
            commandDescriptor.Command = commandDescriptor.Command.Replace("\"", "\"\"");

            // Setup process attributes.
            ProcessStartInfo psi = new ProcessStartInfo("/bin/bash")
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                Arguments = "-c \"" + commandDescriptor.Command + "\""
            };

            // Create new bash process.
            using Process process = new Process();

            try
            {
                StringBuilder outputBuilder = new StringBuilder(DefaultStringBuffer);
                StringBuilder errorBuilder = new StringBuilder(DefaultStringBuffer);

                // Lines arrive one per event without their newline, and a separator is added only
                // between lines, so "a" then "b" give "a" + NewLine + "b". The final event carries
                // null Data, and appending null adds nothing.
                process.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
                {
                    if (outputBuilder.Length > 0
                        && e.Data != null)
                    {
                        outputBuilder.Append($"{Environment.NewLine}{e.Data}");
                    }
                    else
                    {
                        outputBuilder.Append(e.Data);
                    }
                });

                process.ErrorDataReceived += new DataReceivedEventHandler((sender, e) =>
                {
                    if (errorBuilder.Length > 0
                        && e.Data != null)
                    {
                        errorBuilder.Append($"{Environment.NewLine}{e.Data}");
                    }
                    else
                    {
                        errorBuilder.Append(e.Data);
                    }
                });
                process.StartInfo = psi;
                process.Start();

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Environment.TickCount counts milliseconds, and subtracting the start value keeps
                // the elapsed time correct across the int wrap-around.
                int commandTimeoutSec = Environment.TickCount;
                while (!process.HasExited)
                {
                    // Exit is polled every 50 ms, so the kill happens up to about 50 ms after the
                    // 30000 ms limit.
                    Task.Delay(50).Wait();
                    if (Environment.TickCount - commandTimeoutSec > Timeout)
                    {
                        _logger.Debug($"Kill process, ID: {process.Id}");
                        // Kill(true) ends bash and every process it started. The timeout exception
                        // thrown next passes the catch filter below unwrapped, because it derives
                        // from BashHelperException.
                        process.Kill(true);
                        _logger.Debug("Process has been terminated");
                        _logger.Error("The operation timed out.");
                        ThrowTimeoutException(commandDescriptor.Command, DefaultCommandTimeoutSec);
                    }
                }
                // The parameterless WaitForExit also waits for the asynchronous output and error
                // handlers to finish, so both builders are complete before they are read.
                process.WaitForExit();

                _logger.Debug($"process exitcode: {process.ExitCode}");
                _logger.Debug("Standart output: " + Environment.NewLine + outputBuilder.ToString());
                _logger.Debug("Error output: " + Environment.NewLine + errorBuilder.ToString());

                // A non-zero exit code is returned inside the result, not thrown.
                return new CommandResult(process.ExitCode, outputBuilder.ToString(), errorBuilder.ToString());
            }
            catch (Exception e) when (!(e is BashHelperException))
            {
                // Any other failure, such as bash failing to start, is rethrown as
                // BashExecuteCommandException carrying the command text and the original message.
                _logger.Error($"Bash call failed with exception '{e.Message}' {Environment.NewLine} StackTrace: {e.StackTrace}");
                ThrowExecuteCommandException(e, commandDescriptor.Command);
            }

            ThrowExceptionIfProcessFailed(commandDescriptor.Command, process);

            return new CommandResult(process?.ExitCode ?? -1, process?.StandardOutput?.ReadToEnd(), process?.StandardError?.ReadToEnd());
        }

        private void ThrowTimeoutException(string command, int commandTimeoutSec)
        {
            throw new BashCommandTimeoutException(command, TimeSpan.FromSeconds(commandTimeoutSec));
        }

        private void ThrowExecuteCommandException(Exception original, string command)
        {
            throw BashExecuteCommandException.WrapException(original, command);
        }

        private void ThrowExceptionIfProcessFailed(string command, Process process)
        {
            if (process.ExitCode is 0)
            {
                return;
            }

            string errorMessage = process.StandardError.ReadToEnd();
            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new BashCommandException(command, errorMessage, process.ExitCode);
            }

            errorMessage = process.StandardOutput.ReadToEnd();

            throw new BashCommandException(command, errorMessage, process.ExitCode);
        }
    }
}
