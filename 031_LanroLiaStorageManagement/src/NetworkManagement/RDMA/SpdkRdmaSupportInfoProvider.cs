/*
 * Gets per-adapter RDMA support by running a Python script deployed beside the assembly.
 * GetRdmaSupportAsync passes the "get" argument to ExecutePythonCommandAsync, which prefixes the
 * script path and runs it through ExecuteBashCommandAsync. Stdout is parsed as a ResultOutput
 * envelope, and its Result string is parsed again into the adapter list. A non-zero exit code, a
 * missing envelope or an ERROR status each raise InvalidOperationException.
 */
using CommandExecutor;

using NLog;

using LanroLia.Common.Log;
namespace LanroLia.Storage.Management.NetworkManagement.RDMA
{
   public class SpdkRdmaSupportInfoProvider
   {
      private const string ScriptFolder = "Scripts";
      private const string NetworkScriptsFolder = "Network";
      private const string RdmaScriptFolder = "RDMA";
      private const string Script = "rdma_support.py";
      private const string GetRdmaSupportCommand = "get";

      private ICommandExecutor _commandExecutor;
      private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

      public SpdkRdmaSupportInfoProvider(ICommandExecutor commandExecutor)
      {
         _commandExecutor = commandExecutor;
      }

      public async Task<IEnumerable<RdmaSupportInfo>> GetRdmaSupportAsync()
      {
         var command = GetRdmaSupportCommand;
         var json = await ExecutePythonCommandAsync(command);

         // The envelope's Result is itself JSON, so the output is deserialized a second time here.
         return Newtonsoft.Json.JsonConvert.DeserializeObject<List<RdmaSupportInfo>>(json);
      }

      private async Task<string> ExecutePythonCommandAsync(string command)
      {
         // Example: with the assembly in /opt/app, the command becomes
         // "/opt/app/Scripts/Network/RDMA/rdma_support.py get".
         command = AppendScriptPath(command) ?? "";
         var outStr = await ExecuteBashCommandAsync(command);
         _logger.Info(outStr);

         var resultOutput = Newtonsoft.Json.JsonConvert.DeserializeObject<Spdk.Client.ResultOutput>(outStr);
         _logger.Info($"{resultOutput?.Type} | {resultOutput?.Status} | {resultOutput?.Result}");

         // An output that parses to no envelope and an ERROR status both throw, carrying the
         // script's Result text as the message.
         if (resultOutput == null || resultOutput.Status.Equals(Spdk.Client.Models.ExecutionStatus.ERROR))
         {
            _logger.Error($"Error execute command '{command}': [{outStr}] Message: '{resultOutput?.Result}'");
            throw new InvalidOperationException(resultOutput?.Result);
         }

         return resultOutput.Result;
      }

      private string AppendScriptPath(string command)
      {
         return GetPythonScriptsPath() + " " + command;
      }

      private string GetPythonScriptsPath()
      {
         // Resolved from the executing assembly's location, so the script folder must be deployed
         // next to that assembly.
         var executingDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

         return Path.Combine(executingDirectory, ScriptFolder, NetworkScriptsFolder, RdmaScriptFolder, Script);
      }

      private async Task<string> ExecuteBashCommandAsync(string command)
      {
         var sw = System.Diagnostics.Stopwatch.StartNew();
         _logger.Info("Execute command: '" + command + "'");

         var commandDescriptor = new CommandDescriptor()
         {
            Command = command,
         };

         var result = await _commandExecutor.ExecuteAsync(commandDescriptor);

         // A missing command result is treated as a failure and throws before any exit code is
         // read.
         if (result == null)
         {
            throw new NullReferenceException("CommandResult is null");
         }

         _logger.Info($"ExitCode: {result.ExitCode} | Out: {result.StdOut} | Error: {result.StdError}");

         // A non-zero exit throws with stderr as the message, so the status check on the envelope
         // only sees output from successful runs.
         if (result.ExitCode != 0)
         {
            _logger.Error($"Error execute command '{command}': [{result.StdOut}] Message: '{result.StdError}'");
            throw new System.InvalidOperationException(result.StdError);
         }

         // Elapsed time is logged only on success, after the exit code check.
         _logger.Debug($"ExecutePythonCommand execution time: {sw.Elapsed.TotalMilliseconds} ms. Command: '{command}'");
         return result.StdOut;
      }
   }
}
