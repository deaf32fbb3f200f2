/*
 * Runs a command descriptor on a remote host over SSH with password login and returns the exit
 * code and output as a CommandResult. Plain commands use SSH.NET's RunCommand. Commands flagged
 * for elevated privileges run in an interactive shell, so that a sudo password prompt can be
 * answered, and the exit status is read back by echoing $? after a marker. Each call opens its own
 * connection through ConnectToServer, which retries.
 */
using NLog;
using Renci.SshNet;
using Renci.SshNet.Common;
using Spdk.Client.CommandExecutor;
using Spdk.Client.Exceptions;
using Spdk.Client.Interfaces;
using Spdk.Client.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace LanroLia.Storage.Management.SPDK.CommandExecutor.Ssh
{
    /// <summary>
    /// Реализация исполнителя комманд через ssh
    /// </summary>
    public class SshCommandExecutor : ICommandExecutor
    {
        /// <summary>
        /// Each Expect wait on the shell stream is capped at this many minutes.
        /// </summary>
        private const int ShellTimeoutMin = 1;
        /// <summary>
        /// ConnectToServer tries up to this many times and sleeps ReconnectServerTimeoutSec after
        /// each failed try, including the last, so a host that never reports connected costs 5 × 5
        /// = 25 seconds of sleep.
        /// </summary>
        private const int ConnectServerAttempts = 5;
        private const int ReconnectServerTimeoutSec = 5;
        private const string ExitCodeMarker = "__EXIT_STATUS__";
        private readonly string _ip;
        private readonly string _user;
        private readonly string _password;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public SshCommandExecutor(string ip, string user, string password)
        {
            _ip = ip;
            _user = user;
            _password = password;
        }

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

            _logger.Debug("Execute bash command: " + Environment.NewLine + commandDescriptor.Command);

            // The ElevantPriveleges flag alone chooses between the sudo shell path and a plain
            // RunCommand.
            return commandDescriptor.ElevantPriveleges ? ExecuteSudoCommand(commandDescriptor) : ExecuteNoneSudoCommand(commandDescriptor);
        }

        /// <summary>
        /// RunCommand returns only after the remote command has ended, so the status and outputs
        /// are read from the finished command after disconnecting.
        /// </summary>
        private CommandResult ExecuteNoneSudoCommand(CommandDescriptor commandDescriptor)
        {
            using (var sshClient = new SshClient(_ip, _user, _password))
            {
                if (!ConnectToServer(sshClient))
                {
                    // A connection that never becomes ready is reported as exit code -1 with a
                    // message in StdError, not as an exception.
                    return new CommandResult
                    {
                        ExitCode = -1,
                        StdError = ClientMessage.SSH_CONNECTION_FAILED
                    };

                }
                _logger.Debug("Connected to ssh.");
                using (var command = sshClient.RunCommand(commandDescriptor.Command))
                {
                    sshClient.Disconnect();

                    _logger.Debug($"process exitcode: {command.ExitStatus}");
                    _logger.Debug("Standart output: " + Environment.NewLine + command.Result);
                    _logger.Debug("Error output: " + Environment.NewLine + command.Error);

                    return new CommandResult(command.ExitStatus, command.Result, command.Error);
                }
            }
        }

        private CommandResult ExecuteSudoCommand(CommandDescriptor commandDescriptor)
        {
            try
            {
                // Prepends 'sudo ' unless the first space-separated token already contains 'sudo';
                // for example, 'ls /dev' becomes 'sudo ls /dev'. This changes the caller's
                // descriptor, which keeps the prefix afterwards.
                if (commandDescriptor.Command.Split(' ')?.ElementAtOrDefault(0)?.Contains("sudo") == false)
                {
                    commandDescriptor.Command = "sudo " + commandDescriptor.Command;
                }
                var stdOut = string.Empty;

                using (var sshClient = new SshClient(_ip, _user, _password))
                {
                    if (!ConnectToServer(sshClient))
                        return new CommandResult
                        {
                            ExitCode = -1,
                            StdError = "The connection to SSH server is failed"
                        };

                    _logger.Debug("Connected to ssh.");
                    int exitStatus = 0;

                    var terminalModes = new Dictionary<TerminalModes, uint>();
                    // An interactive shell lets the sudo prompt be seen and answered; everything
                    // typed and printed comes back through this one stream.
                    using (ShellStream shellStream = sshClient.CreateShellStream("Tail", 255, 50, 800, 600, 1024, terminalModes))
                    {
                        _logger.Debug("ShellSream created. Expecting user promt.");
                        // Waits for a '$' or '>' in the output, taken as the shell prompt, before
                        // typing the command.
                        var result = shellStream.Expect(new Regex(@"[$>]"), TimeSpan.FromMinutes(ShellTimeoutMin));
                        _logger.Debug("Get: '" + result + "'");
                        _logger.Debug("Write command '" + commandDescriptor.Command + "' to the shell.");
                        shellStream.WriteLine(commandDescriptor.Command);
                        // Gives sudo a second to print its prompt before the next Expect.
                        Thread.Sleep(1000);

                        _logger.Debug("Expecting password or user prompt.");
                        // Any of '$', '#', '>' or ':' ends the wait; a ':' anywhere in the text
                        // read so far is taken as the password prompt, and otherwise no password
                        // is sent.
                        result = shellStream.Expect(new Regex(@"([$#>:])"), TimeSpan.FromMinutes(ShellTimeoutMin));
                        if (result.Contains(":"))
                        {
                            _logger.Debug("Send password.");
                            shellStream.WriteLine(commandDescriptor.SudoPassword);
                            // The command output is read together with the exit status below.
                            // StdError is always null on this path.
                            result = string.Empty;
                        }

                        // The exit status is fetched with a second shell command. The status is
                        // printed after a marker, so int.Parse throws if no status arrives.
                        shellStream.WriteLine(" echo " + ExitCodeMarker + "$?");
                        // The echoed command line shows the marker followed by '$?', not by
                        // digits, so the regex matches only the status the shell prints, such as
                        // '__EXIT_STATUS__0', which gives 0.
                        var exitCodeRegex = new Regex(ExitCodeMarker + "([0-9]+)");
                        var output = result + shellStream.Expect(exitCodeRegex, TimeSpan.FromMinutes(ShellTimeoutMin));
                        exitStatus = int.Parse(exitCodeRegex.Match(output).Groups[1].Value);
                        stdOut = GetCommandOutput(output);

                        _logger.Debug($"Exit code: '{exitStatus}'.");
                    }

                    sshClient.Disconnect();
                    _logger.Trace($"Execute ssh command result: '{stdOut}'. ExitStatus: '{exitStatus}'.");
                    _logger.Debug($"process exitcode: {exitStatus}");
                    _logger.Debug("Standart output: " + Environment.NewLine + stdOut);

                    return new CommandResult(exitStatus, stdOut, null);
                }
            }
            catch (Exception ex)
            {
                // Connection, timeout and parse failures on this path all end here and reach the
                // caller wrapped in SpdkClientException.
                _logger.Error($"Failed to execute ssh command. Exception message: '{ex.Message}'. Exception type: '{ex.GetType().FullName}'.");
                throw new SpdkClientException(ex);
            }
        }

        /// <summary>
        /// Cuts the text before the last ' echo __EXIT_STATUS__', splits it on CRLF and drops the
        /// first and last lines, taken as the echoed command and the prompt. For example, 'sudo
        /// ls\r\na\r\nb\r\nuser$ echo …' gives the lines 'sudo ls', 'a', 'b' and 'user$' and
        /// returns 'a\nb'. Fewer than three lines give an empty string.
        /// </summary>
        private static string GetCommandOutput(string shellText)
        {
            var end = shellText.LastIndexOf(" echo " + ExitCodeMarker, StringComparison.Ordinal);
            var lines = (end < 0 ? shellText : shellText.Substring(0, end)).Split("\r\n");
            return string.Join("\n", lines.Skip(1).Take(lines.Length - 2));
        }

        /// <summary>
        /// Returns whether the client connected within ConnectServerAttempts tries. Retries happen
        /// only when Connect returns without IsConnected being true. Any exception from Connect
        /// disconnects and disposes the client and is thrown as SpdkClientException, without a
        /// retry.
        /// </summary>
        private bool ConnectToServer(SshClient sshClient)
        {
            if (sshClient == null)
            {
                throw new SpdkClientException(new ArgumentNullException(nameof(sshClient)));
            }

            try
            {
                int reconnectServerAttempt = 0;
                do
                {
                    reconnectServerAttempt++;
                    sshClient.Connect();
                    if (sshClient.IsConnected == true)
                    {
                        _logger.Debug($"Connect to SSH server is successfully");
                        return true;
                    }
                    _logger.Warn($"is_connected:{sshClient.IsConnected}");
                    _logger.Warn($"attempt:{reconnectServerAttempt}");
                    Thread.Sleep(TimeSpan.FromSeconds(ReconnectServerTimeoutSec));
                } while (reconnectServerAttempt < ConnectServerAttempts);
                _logger.Error($"The connection to SSH server is failed");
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
