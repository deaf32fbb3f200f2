/*
 * Starts a .NET program as "dotnet <dll> args" in the DLL's folder, collects its standard output
 * and error into one buffer, and offers waits for a listening port or for exit; Dispose kills the
 * process tree if it still runs. Output is attached to the exceptions, so a failed start shows the
 * service's own log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.Shared;

/// <summary>
/// Runs a service program of the solution as its own process (as its start command does) and ends
/// it on dispose.
/// </summary>
public sealed class ServiceProcess : IDisposable
{
    private readonly Process _process;
    private readonly StringBuilder _output = new();

    public ServiceProcess(string dllPath, IDictionary<string, string> environment, params string[] args)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = Path.GetDirectoryName(dllPath),
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            RedirectStandardInput = true,
            UseShellExecute = false
        };
        info.ArgumentList.Add(dllPath);
        foreach (var arg in args) info.ArgumentList.Add(arg);
        // Added to the environment the child inherits, replacing variables of the same name.
        foreach (var (key, value) in environment) info.Environment[key] = value;

        _process = new Process { StartInfo = info };
        // Both streams append from thread-pool callbacks, hence the lock shared with Output.
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.Start();
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    public string Output { get { lock (_output) return _output.ToString(); } }

    /// <summary>Waits until the process exits and returns its exit code.</summary>
    public int WaitForExit(int timeoutSeconds = 60)
    {
        if (!_process.WaitForExit(timeoutSeconds * 1000))
            throw new TimeoutException("The service did not exit.\n" + Output);
        // After the timed wait succeeds, this untimed wait also waits for the redirected streams
        // to be read to their end, so Output is complete.
        _process.WaitForExit();
        return _process.ExitCode;
    }

    /// <summary>Waits until the service accepts connections on the port of 127.0.0.1.</summary>
    public void WaitForPort(int port, int timeoutSeconds = 90)
    {
        var deadline = DateTime.UtcNow.AddSeconds(timeoutSeconds);
        while (DateTime.UtcNow < deadline)
        {
            // Checked on each pass so a crashed service fails at once with its output instead of
            // waiting out the deadline.
            if (_process.HasExited)
                throw new InvalidOperationException($"The service exited with {_process.ExitCode}.\n" + Output);
            try
            {
                using var client = new TcpClient();
                client.Connect("127.0.0.1", port);
                return;
            }
            catch (SocketException)
            {
                // Polls every 250 ms; a refused connection is the only error retried.
                Thread.Sleep(250);
            }
        }
        throw new TimeoutException($"The service did not listen on port {port}.\n" + Output);
    }

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            // Kill(true) ends child processes too.
            _process.Kill(true);
            _process.WaitForExit();
        }
        _process.Dispose();
    }
}
