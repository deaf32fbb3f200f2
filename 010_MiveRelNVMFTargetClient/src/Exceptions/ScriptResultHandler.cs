/*
 * Turns a finished script's CommandResult into either nothing, on success, or a failed
 * ScriptOutput, which is thrown inside a SpdkClientException or returned to the caller. The
 * failure text is pulled from the script's output. SPDK JSON-RPC errors are split into request,
 * response and trailing message, other stdout is kept as text, and standard error is wrapped as a
 * code/message object.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Spdk.Client.Utilities;
using Spdk.Client.CommandExecutor;
using Spdk.Client.Models;

namespace Spdk.Client.Exceptions;

public class ScriptResultHandler
{
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// A code/message pair that is serialized and re-parsed, so it can sit in
    /// ScriptErrorResult.Message as a JObject.
    /// </summary>
    public class ResponseResult
    {
        public int Code { get; set; }
        public string Message { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// Returns null when the exit code is 0. Otherwise it builds the failure and throws it when
    /// castException is true (the default), or returns it.
    /// </summary>
    public static ScriptOutput ErrorHandler(CommandResult commandResult, bool castException = true)
    {
        if (commandResult == null)
            throw new SpdkClientException("command result is null");

        if (commandResult.ExitCode == 0)
            return null;

        ScriptOutput result = new ScriptOutput();

        if (!string.IsNullOrEmpty(commandResult.StdOut))
        {
            if (commandResult.StdOut.Contains("JSON-RPC error response"))
            {
                // The request JSON sits between "request:" and "Got JSON-RPC error response", and
                // the response JSON between "response:" and "Error:". The message is everything
                // after "Error:". Both JSON pieces go to JObject.Parse, so each marker pair must
                // enclose one JSON object.
                string request = commandResult.StdOut.Substring(
                    "request:",
                    "Got JSON-RPC error response",
                    StringComparison.Ordinal);

                string response = commandResult.StdOut.Substring(
                    "response:",
                    "Error:",
                    StringComparison.Ordinal);

                string scriptMessage = commandResult.StdOut.Substring(
                    "Error:",
                    StringComparison.Ordinal);

                var jsonResult = new ScriptErrorResult
                {
                    Code = commandResult.ExitCode,
                    Request = JObject.Parse(request),
                    OtherMessage = scriptMessage,
                    Message = JObject.Parse(response),
                };
                result = new ScriptOutput
                {
                    Status = ExecutionStatus.Failed,
                    Result = new JArray(JToken.FromObject(jsonResult))
                };
            }
            else
            {
                // The text from "Error:" on when the output names an error, otherwise the whole output.
                string scriptMessage = commandResult.StdOut.Contains("Error")
                    ? commandResult.StdOut.Substring("Error:", StringComparison.Ordinal)
                    : commandResult.StdOut;

                // Without a JSON-RPC error, the exit code and standard error become the message
                // object, and the chosen stdout text becomes the free message.
                var jsonResult = new ScriptErrorResult
                {
                    Code = commandResult.ExitCode,
                    OtherMessage = scriptMessage,
                    Message = JObject.Parse(new ResponseResult
                    {
                        Code = commandResult.ExitCode,
                        Message = commandResult.StdError
                    }.ToJson())
                };

                result = new ScriptOutput
                {
                    Status = ExecutionStatus.Failed,
                    Result = new JArray(JToken.FromObject(jsonResult))
                };
            }
        }
        else
        {
            // When both stdout and stderr are empty, result stays a ScriptOutput with no Result
            // and the default status; that is what gets logged and thrown or returned.
            if (!string.IsNullOrEmpty(commandResult.StdError))
            {
                var jsonResult = new ScriptErrorResult
                {
                    Code = commandResult.ExitCode,
                    Message = JObject.Parse(new ResponseResult
                    {
                        Code = commandResult.ExitCode,
                        Message = commandResult.StdError
                    }.ToJson())
                };
                result = new ScriptOutput
                {
                    Status = ExecutionStatus.Failed,
                    Result = new JArray(JToken.FromObject(jsonResult))
                };
            }
        }

        _logger.Debug(result.ToJson());
        if (castException)
            throw new SpdkClientException(result.ToJson());
        else
            return result;
    }
}
