/*
 * Runs a descriptor's command through the local bash helper and packs the exit code, standard
 * output and error output into a CommandResult. No timeout is passed. A ShellCommandException is
 * logged in detail and turned into a result instead of being thrown, so callers must check the
 * exit code.
 */
using Spdk.Client.CommandExecutor;
using Spdk.Client.Interfaces;
using System;
using LanroLia.Utils.Linux;
using LanroLia.Utils;
using NLog;

namespace LanroLia.Storage.Management.SPDK.CommandExecutor.Bash
{
    public class BashCommandExecutorAdapter : ICommandExecutor
    {
        /// <summary>
        /// Only the Command text is used; other descriptor fields, such as the privilege flag, are
        /// ignored here.
        /// </summary>
        public CommandResult Execute(CommandDescriptor commandDescriptor)
        {
            return ExecuteBashCommandResultString(commandDescriptor.Command, null);
        }

        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private CommandResult ExecuteBashCommandResultString(string command, int? timeoutMs)
        {
            _logger.Debug("ExecuteBash: " + command);
            int exitCode = 0;
            string stdError = "";
            try
            {
                var result = BashToShellAdapter.ExecuteBashCommandErrorCheck(command, out exitCode, out stdError, false, timeoutMs);

                _logger.Debug($"ExecuteBash result: '{result}'");
                return new CommandResult(exitCode, result, stdError);
            }
            catch (ShellCommandException ex)
            {
                var cmd = ex.Command;
                _logger.Error($"Execution error:{System.Environment.NewLine}CommadInput: {command}{System.Environment.NewLine}Commad: {cmd.CommandText}{System.Environment.NewLine}Arguments: {StringUtil.JoinFilter(", ", cmd.Arguments)}{System.Environment.NewLine}Exit code: {cmd.ExitCode}{System.Environment.NewLine}Output: {cmd.Output}{System.Environment.NewLine}Error output: {cmd.Error}{System.Environment.NewLine}Timeout: {cmd.CommandTimeout.TotalSeconds} sec{System.Environment.NewLine}Execution time: {cmd.ExecutionTime.TotalSeconds} sec{System.Environment.NewLine}Error message: {ex.Message}");
                _logger.Debug($"Stack trace: " + ex.StackTrace);
                // The result is built from the exception's command data, so the exit code and both
                // outputs come from the failed run.
                return new CommandResult(cmd.ExitCode, cmd.Output, cmd.Error);
            }
        }
    }
}
