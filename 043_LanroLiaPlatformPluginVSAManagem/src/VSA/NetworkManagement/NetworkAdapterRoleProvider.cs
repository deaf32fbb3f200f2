/*
 * Reads and assigns network adapter roles (management, iSCSI, replica) by running shell scripts
 * through the static BashToShellAdapter. Getters run a script, parse its JSON into
 * InternalScriptOutput and reject a missing or Failed result. They then take the "interface" field
 * of each result record as an adapter name. Setters and removers build one command line with
 * single-quoted arguments and check the exit code. Setting an iSCSI or replica role throws
 * OperationException on failure, while setting management or removing a role only logs it. The
 * logger is the only state kept between calls.
 */
using LanroLia.Storage.Management.NetworkManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using LanroLia.NetworkManager.Network;
using LanroLia.NetworkManager.Network.Types;
using LanroLia.PlatformPlugins.VSAManagement.BaseEntities.Exceptions;
using LanroLia.Utils.Linux;
using System;
using System.Collections.Generic;
using System.Linq;
using static LanroLia.Platform.Plugin.VSAManagement.LocalizationResources.Error;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    internal class NetworkAdapterRoleProvider : INetworkAdapterRoleProvider
    {
        private const string GetManagementAdapterScript = "get_mgmt_ip";
        private const string SetManagementAdapterScript = "set_mgmt_ip";
        private const string GetIscsiAdaptersScript = "get_iscsi_ip";
        private const string SetIscsiAdapterScript = "set_iscsi_ip";
        private const string GetReplicaAdaptersScript = "get_replica_ip";
        private const string SetReplicaAdapterScript = "set_replica_ip";

        /// <summary>
        /// A result record equal to this text counts as no value: GetSuccessResult returns null for
        /// it, so it adds no adapter name.
        /// </summary>
        private const string ValueNotSetKey = "VALUE_NOT_SET";

        private ILogger _logger = LogManager.GetCurrentClassLogger();

        public string GetManagementAdapterName()
        {
            // string.Format with no arguments returns the script name unchanged, so the command is
            // the bare script name with no parameters.
            string? command = string.Format(GetManagementAdapterScript);
            var result = GetScriptOutput(command);
            // Uses only the first result record. Yields an empty string when the result is not an
            // array, is empty, or starts with the not-set marker.
            return GetManagementName(result);
        }

        public IEnumerable<string> GetIscsiAdaptersNames()
        {
            string? command = string.Format(GetIscsiAdaptersScript);
            var result = GetScriptOutput(command);
            // Script failures surface here as InvalidOperationException from GetScriptOutput,
            // while a non-array result gives an empty list.
            return GetAdapterNames(result);
        }

        public IEnumerable<string> GetReplicaAdaptersNames()
        {
            string command = string.Format(GetReplicaAdaptersScript);
            var result = GetScriptOutput(command);
            return GetAdapterNames(result);
        }

        public void SetManagementAdapter(string ipAddress, string interfaceName)
        {
            // The IP is quoted as given, so an empty IP becomes '' here instead of the literal
            // null used by the iSCSI and replica commands.
            string command = $"{SetManagementAdapterScript} {QuoteArgument(ipAddress)} {QuoteArgument(interfaceName)}";
            try
            {
                _logger.Info("Run script: " + command);
                BashToShellAdapter.ExecuteBashCommand(command, out int result, out string error);
                // A nonzero exit code is only logged, and the method returns normally either way.
                if (result != 0)
                {
                    _logger.Error($"Command '{command}' failed with error: {result}, Error: '{error}'");
                }
            }
            catch (Exception e)
            {
                // Exceptions from running the command are logged and not rethrown, with the stack
                // trace written at Trace level.
                _logger.Error($"Command '{command}' failed with exception: {e.Message}'");
                _logger.Trace($"Command '{command}' failed with stacktrace: {e.StackTrace}'");
            }
        }

        public void SetIscsiAdapter(string ipAddress, string interfaceName)
        {
            // Example: ip "" and interface eth1 give: set_iscsi_ip --add 'null' 'eth1'.
            string command = $"{SetIscsiAdapterScript} --add {QuoteArgument(AdaptIpToCommand(ipAddress))} {QuoteArgument(interfaceName)}";
            try
            {
                _logger.Info("Add ISCSI adapter: " + command);
                BashToShellAdapter.ExecuteBashCommand(command, out int result, out string error);
                if (result != 0)
                {
                    _logger.Error($"Commnd '{command}' failed with error: {result}, Error: '{error}'");
                    // This exception is caught by the catch below, which throws a new
                    // OperationException with the same message wrapping it. Callers therefore
                    // always receive the wrapped form.
                    throw new OperationException(
                        string.Format(ERR_MSG_SET_ISCSI_ROLE_ERROR, interfaceName));
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Command '{command}' failed with exception: {e.Message}'");
                _logger.Trace($"Command '{command}' failed with stacktrace: {e.StackTrace}'");
                throw new OperationException(
                    string.Format(ERR_MSG_SET_ISCSI_ROLE_ERROR, interfaceName), e);
            }
        }

        public void RemoveIscsiAdapter(string ipAddress, string interfaceName)
        {
            // Same command shape as SetIscsiAdapter with --remove. Failures are logged and not
            // thrown, so a removal never reports an error to the caller.
            string command = $"{SetIscsiAdapterScript} --remove {QuoteArgument(AdaptIpToCommand(ipAddress))} {QuoteArgument(interfaceName)}";
            try
            {
                _logger.Info("Remove ISCSI adapter: " + command);
                BashToShellAdapter.ExecuteBashCommand(command, out int result, out string error);
                if (result != 0)
                {
                    _logger.Error($"Commnd '{command}' failed with error: {result}, Error: '{error}'");
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Command '{command}' failed with exception: {e.Message}'");
                _logger.Trace($"Command '{command}' failed with stacktrace: {e.StackTrace}'");
            }
        }

        public void SetReplicaAdapter(string ipAddress, string interfaceName)
        {
            // Mirrors SetIscsiAdapter with the replica script: a nonzero exit or any exception
            // ends in OperationException naming the interface.
            string command = $"{SetReplicaAdapterScript} --add {QuoteArgument(AdaptIpToCommand(ipAddress))} {QuoteArgument(interfaceName)}";
            try
            {
                _logger.Info("Add Replica adapter: " + command);
                BashToShellAdapter.ExecuteBashCommand(command, out int result, out string error);
                if (result != 0)
                {
                    _logger.Error($"Commnd '{command}' failed with error: {result}, Error: '{error}'");
                    throw new OperationException(
                        string.Format(ERR_MSG_SET_REPLICA_ROLE_ERROR, interfaceName));
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Command '{command}' failed with exception: {e.Message}'");
                _logger.Trace($"Command '{command}' failed with stacktrace: {e.StackTrace}'");
                throw new OperationException(
                    string.Format(ERR_MSG_SET_REPLICA_ROLE_ERROR, interfaceName), e);
            }
        }

        public void RemoveReplicaAdapter(string ipAddress, string interfaceName)
        {
            // As with RemoveIscsiAdapter, a failed replica removal is only logged.
            string command = $"{SetReplicaAdapterScript} --remove {QuoteArgument(AdaptIpToCommand(ipAddress))} {QuoteArgument(interfaceName)}";
            try
            {
                _logger.Info("Remove Replica adapter: " + command);
                BashToShellAdapter.ExecuteBashCommand(command, out int result, out string error);
                if (result != 0)
                {
                    _logger.Error($"Commnd '{command}' failed with error: {result}, Error: '{error}'");
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Command '{command}' failed with exception: {e.Message}'");
                _logger.Trace($"Command '{command}' failed with stacktrace: {e.StackTrace}'");
            }
        }

        private string GetManagementName(InternalScriptOutput scriptOutput)
        {
            return GetSuccessResult(scriptOutput)?.Name ?? string.Empty;
        }

        private string[] GetAdapterNames(InternalScriptOutput scriptOutput)
        {
            // ToArray parses the records once, instead of again on every enumeration of the
            // returned names.
            return GetSuccessResults(scriptOutput)
                .Where(p => p != null)
                .Select(p => p.Name)
                .ToArray();
        }

        private ScriptSuccessResult? GetSuccessResult(InternalScriptOutput scriptOutput)
        {
            // Result is null for a non-array payload and FirstOrDefault is null for an empty
            // array; both give null instead of an exception.
            var record = scriptOutput.Result?.FirstOrDefault();
            return record is null ? null : GetSuccessResult(record);
        }

        private IEnumerable<ScriptSuccessResult> GetSuccessResults(InternalScriptOutput scriptOutput)
        {
            // Marker records become null and are filtered out. When Result is null the chain
            // yields null, and the fallback returns an empty sequence. Example: ["VALUE_NOT_SET",
            // {"interface":"eth2"}] gives one record named eth2.
            IEnumerable<ScriptSuccessResult> result = scriptOutput.Result?
                .Select(p => GetSuccessResult(p))
                .Where(p => p != null);
            return result ?? Enumerable.Empty<ScriptSuccessResult>();
        }

        private ScriptSuccessResult? GetSuccessResult(JToken? json)
        {
            // A missing token is treated as an error here, not as an empty result.
            if (json is null)
            {
                _logger.Error("Script output result is empty");
                throw new InvalidOperationException("Script output result is empty");
            }

            // For a string token, ToString gives the bare text, so only a record that is exactly
            // the marker string matches; an object token never does.
            if (json.ToString() == ValueNotSetKey)
            {
                return null;
            }

            // Fields other than "interface" are ignored, and a record without that field keeps
            // Name as the empty-string default.
            return json.ToObject<ScriptSuccessResult>();
        }

        private InternalScriptOutput GetScriptOutput(string command)
        {
            // Runs the command and captures its standard output as the JSON text to parse.
            string commandResult = BashToShellAdapter.ExecuteBashCommandWithRedirectOutput(command);
            _logger.Debug("Command output: " + commandResult);
            // Null comes back for output such as the JSON literal null, while malformed output
            // throws from the deserializer instead.
            InternalScriptOutput? result = JsonConvert.DeserializeObject<InternalScriptOutput>(commandResult);
            if (result is null)
            {
                _logger.Error("Error getting script output: empty result. Command: [" + command + "]");
                throw new InvalidOperationException("Error getting script output: empty result. Command: ["
                                                    + command + "]");
            }
            if (IsFailed(result))
            {
                _logger.Error("Error getting script output. Command: [" + command + "]");
                // On failure, the first element of the result array is read as the error details.
                // When the result is not an array, Message and ErrorData print as empty.
                ScriptErrorResult? error = result.Result?.First?.ToObject<ScriptErrorResult>();
                _logger.Error($"Error getting script output.\n Message: [{error?.Message}] \nError Data: [{error?.ErrorData}]");
                throw new InvalidOperationException($"Error getting script output. Command: [{command}]" +
                    $"\n Message: [{error?.Message}]" +
                    $" \nError Data: [{error?.ErrorData}]");
            }

            return result;
        }

        private bool IsFailed(InternalScriptOutput result)
        {
            // Only Failed counts as failure, and any other status lets the output through.
            return result.Status.Equals(ExecutionStatus.Failed);
        }

        internal class ScriptSuccessResult
        {
            /// <summary>
            /// Maps the "interface" field of a result record to Name.
            /// </summary>
            [JsonProperty("interface")]
            public string Name { get; set; } = string.Empty;
        }

        /// <summary>
        /// A null or empty IP is sent as the literal word null, so the script always receives a
        /// positional IP argument.
        /// </summary>
        private string AdaptIpToCommand(string ipAddress) => 
            !String.IsNullOrEmpty(ipAddress) ? ipAddress : "null";

        /// <summary>
        /// Wraps the value in single quotes for bash and turns each embedded quote into '\''
        /// (close, escaped quote, reopen); null becomes ''. Example: eth'0 becomes 'eth'\''0'.
        /// </summary>
        private static string QuoteArgument(string? value) =>
            "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
    }
}
