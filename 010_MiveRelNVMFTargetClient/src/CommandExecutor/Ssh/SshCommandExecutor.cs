using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;
using Renci.SshNet;
using Renci.SshNet.Common;
using Spdk.Client.Exceptions;
using Spdk.Client.Interfaces;
using Spdk.Client.Models;

namespace Spdk.Client.CommandExecutor.Ssh
{
    /// <summary>
    /// Implementation ICommandExecutot interface.
    /// Provided a method for executeing bash commands through ssh connection.
    /// </summary>
    public class SshCommandExecutor : ICommandExecutor
    {
        /// <summary>
        /// Shared by every Expect call in the sudo path, so each wait on the shell can block for up
        /// to one minute.
        /// </summary>
        private const int ShellTimeoutMin = 1; // minutes

        /// <summary>
        /// With the five second pause between tries, a server that never reports connected costs
        /// about 5 x 5 = 25 seconds before failing.
        /// </summary>
        private const int ConnectServerAttempts = 5; // attempts 
        private const int ReconnectServerTimeoutSec = 5; // seconds

        private readonly string _ip;
        private readonly string _user;
        private readonly string _password;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public SshCommandExecutor(string ip, string user, string password)
        {
            _ip = ip;
            _user = user;
            _password = password;
        }

        /// <summary>
        /// Execute a bash command.
        /// </summary>
        public CommandResult Execute(CommandDescriptor commandDescriptor)
        {
            // Null and blank commands are rejected before any connection is opened.
            if (commandDescriptor == null)
            {
                throw new SpdkClientException(ClientMessage.COMMAND_DESCRIPTOR_NULL);
            }

            if (string.IsNullOrWhiteSpace(commandDescriptor.Command))
            {
                throw new SpdkClientException(ClientMessage.COMMAND_IS_EMPTY);
            }

            _logger.Debug("Execute bash command: " + Environment.NewLine + commandDescriptor.Command);

            // Execute command.
            if (commandDescriptor.ElevantPriveleges)
            {
                return ExecuteSudoCommand(commandDescriptor);
            }

            return ExecuteNoneSudoCommand(commandDescriptor);
        }

        /// <summary>
        /// Executes regular bash command.
        /// </summary>
        private CommandResult ExecuteNoneSudoCommand(CommandDescriptor commandDescriptor)
        {
            // Set up connection.
            using SshClient client = new SshClient(_ip, _user, _password);

            // Connection failure is reported as exit code -1 rather than thrown, so callers must
            // check ExitCode.
            if (!ConnectToServer(client))
            {
                return new CommandResult()
                {
                    ExitCode = -1,
                    StdError = ClientMessage.SSH_CONNECTION_FAILED
                };
            }

            _logger.Debug("Connected to ssh.");

            // Create the command object.
            using SshCommand command = client.RunCommand(commandDescriptor.Command);

            // Close connection.
            client.Disconnect();

            _logger.Debug($"process exitcode: {command.ExitStatus}");
            _logger.Debug("Standart output: " + Environment.NewLine + command.Result);
            _logger.Debug("Error output: " + Environment.NewLine + command.Error);


            return new CommandResult(command.ExitStatus, command.Result, command.Error);
        }
        
        /// <summary>
        /// Executes the command under the sudo user.
        /// </summary>
        private CommandResult ExecuteSudoCommand(CommandDescriptor commandDescriptor)
        {
            try
            {
                // Prefixes sudo only when the first word does not already contain it; this
                // rewrites the caller's descriptor in place, so a reused descriptor keeps the
                // prefix.
                if (commandDescriptor.Command.Split(' ').ElementAtOrDefault(0)?.Contains("sudo") == false)
                {
                    commandDescriptor.Command = "sudo " + commandDescriptor.Command;
                }

                string resultString = string.Empty;

                using SshClient client = new SshClient(_ip, _user, _password);

                // Set up connection.
                if (!ConnectToServer(client))
                {
                    return new CommandResult()
                    {
                        ExitCode = -1,
                        StdError = "The connection to SSH server is failed"
                    };
                }

                _logger.Debug("Connected to ssh.");

                int processExitCode = default;
                Dictionary<TerminalModes, uint> modes = new Dictionary<TerminalModes, uint>();
                using (ShellStream stream = client.CreateShellStream(
                                                                "Tail", // Name of the terminal.
                                                                255, // Width of the terminal expressed in columns.
                                                                50, // Height of the terminal expressed in rows.
                                                                800, // Width of the terminal expressed in pixels.
                                                                600, // Height of the terminal expressed in pixels.
                                                                1024, // The size of the buffer that will hold the results of calling Read.
                                                                modes)) // Collection of pairs consisting of terminal mode and value.
                {
                    _logger.Debug("ShellSream created. Expecting user promt.");

                    // Waits for the shell prompt before writing, so the command is not typed ahead
                    // of the shell being ready.
                    string result = stream.Expect(new Regex(@"[$>]"), TimeSpan.FromMinutes(ShellTimeoutMin));

                    _logger.Debug($"Get: '{result}'");
                    _logger.Debug($"Write command '{commandDescriptor.Command}' to the shell.");

                    stream.WriteLine(commandDescriptor.Command);
    
                    // Gives sudo time to print its password prompt before the next Expect reads
                    // the stream.
                    Thread.Sleep(1000);

                    _logger.Debug("Expecting password or user prompt.");

                    // A line ending in "password...:" is taken to mean a password prompt; a prompt
                    // character at the end of the received text means the command ran without asking.
                    result = stream.Expect(new Regex(@"([Pp]assword[^\r\n]*: ?$|[$#>] ?$)"), TimeSpan.FromMinutes(ShellTimeoutMin));

                    // Without a password prompt, the command output follows the echoed command line
                    // in the text already read.
                    bool passwordSent = Regex.IsMatch(result, @"[Pp]assword[^\r\n]*: ?$");
                    if (passwordSent) // password expected
                    {
                        _logger.Debug("Send password.");

                        stream.WriteLine(commandDescriptor.SudoPassword);

                        // The output after the password is read up to the next shell prompt.
                        result = stream.Expect(new Regex(@"[$#>] ?$"), TimeSpan.FromMinutes(ShellTimeoutMin));
                    }

                    // Every line between the echoed command and the closing prompt line is kept.
                    string[] lines = result.Split("\r\n");
                    int skip = passwordSent ? 0 : 1;
                    resultString = string.Join("\r\n", lines.Skip(skip).Take(lines.Length - skip - 1)).Trim();

                    // Reads the exit status of the command just run; the leading space is part of
                    // what is sent to the shell.
                    stream.WriteLine(" echo \"exit_code=$?\"");
                    var regex = new Regex(@"exit_code=([0-9]+)");
                    // The digits after the marker in the echoed text are taken as the exit code;
                    // int.Parse throws if no digits are found, and that is wrapped below.
                    processExitCode = int.Parse(regex.Match(stream.Expect(regex, TimeSpan.FromMinutes(ShellTimeoutMin))).Groups[1].Value);

                    _logger.Debug($"Exit code: '{processExitCode}'.");
                }

                // Close connection.
                client.Disconnect();

                _logger.Trace($"Execute ssh command result: '{resultString}'. ExitStatus: '{processExitCode}'.");

                _logger.Debug($"process exitcode: {processExitCode}");
                _logger.Debug("Standart output: " + Environment.NewLine + resultString);

                // Standard error is not captured in this path, so StdError is always null.
                return new CommandResult(processExitCode, resultString, null);
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to execute ssh command. Exception message: '{ex.Message}'. Exception type: '{ex.GetType().FullName}'.");
                // Every failure in the sudo path, including prompt timeouts, reaches the caller as
                // SpdkClientException.
                throw new SpdkClientException(ex);
            }
        }

        /// <summary>
        /// Connect to remote server.
        /// </summary>
        private bool ConnectToServer(SshClient sshClient)
        {
            if (sshClient == null)
            {
                throw new SpdkClientException(new ArgumentNullException(nameof(sshClient)));
            }

            try
            {
                int connectServerAttempt = 0;
                // Tries at most ConnectServerAttempts times, sleeping between tries that connect
                // without reporting IsConnected.
                do
                {
                    connectServerAttempt++;
                    
                    sshClient.Connect();

                    if (sshClient.IsConnected)
                    {
                        _logger.Debug("Connect to SSH server is successfully");
                        return true;
                    }

                    _logger.Warn($"is_connected:{sshClient.IsConnected}");
                    _logger.Warn($"attempt:{connectServerAttempt}");
                    Thread.Sleep(TimeSpan.FromSeconds(ReconnectServerTimeoutSec));
                } while (connectServerAttempt < ConnectServerAttempts);

                _logger.Error("The connection to SSH server is failed");
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format(ClientMessage.SSH_CONNECTION_ERROR, ex.Message));
                sshClient.Disconnect();
                sshClient.Dispose();
                throw new SpdkClientException(string.Format(ClientMessage.SSH_CONNECTION_ERROR, ex.Message));
            }
        }
    }
}
