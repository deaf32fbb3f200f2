/*
 * Runs a command through /bin/bash -c with JSON piped to its standard input, returning standard
 * output plus the exit code and standard error. The public method serializes the object; the
 * private runner starts bash, writes and closes stdin, drains both streams, then waits for exit.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace LanroLia.Library.Utils
{
    public static class BashPipedHelper
    {
        private static string ExecuteCommandWithPipedParams(string command,
            string pipeInput, out int exitCode, out string errorMessage)
        {
            try
            {
                // Doubling each quote keeps it a literal quote inside the single quoted -c
                // argument built below.
                command = command.Replace("\"", "\"\"");

                using (var process = new Process())
                {
                    process.StartInfo.FileName = "/bin/bash";
                    process.StartInfo.Arguments = "-c \"" + command + "\"";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    process.StandardInput.Write(pipeInput);
                    process.StandardInput.Flush();
                    // Closing stdin gives the command end-of-file; without it a command that reads
                    // all of its input would never finish.
                    process.StandardInput.Close();

                    // Stderr is read asynchronously while stdout is read synchronously, so a full
                    // stderr pipe cannot stall the child.
                    var errorTask = process.StandardError.ReadToEndAsync();
                    var result = process.StandardOutput.ReadToEnd();
                    errorMessage = errorTask.Result;
                    process.WaitForExit();
                    exitCode = process.ExitCode;

                    return result;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string ExecuteCommandWithJson(string command, object jsonParams,
            out int exitCode, out string errorMessage, JsonSerializerSettings settings = null)
        {
            settings ??= new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            var jsonString = JsonConvert.SerializeObject(jsonParams, settings);
            return ExecuteCommandWithPipedParams(command, jsonString, out exitCode, out errorMessage);
        }
    }
}
