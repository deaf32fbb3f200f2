/*
 * Drives an SPDK-based NVMe-oF target by running shell scripts through the configured command
 * executor. Every command has the form bash <script> <ServicePath> <arguments>, with text
 * arguments single-quoted. InitializeService must succeed first: it stores the ServiceInitParams
 * and sets the initialized flag, and the other script-running methods check that flag and throw
 * SpdkClientException when it is not set. Each script result goes through ScriptResultHandler, so
 * a non-zero exit code becomes a SpdkClientException whose message is a failed ScriptOutput as
 * JSON. Query methods deserialize the script's standard output into models.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Spdk.Client.CommandExecutor;
using Spdk.Client.Exceptions;
using Spdk.Client.Interfaces;
using Spdk.Client.Models;
using Spdk.Client.Models.Enums;
using Spdk.Client.Utilities;

namespace Spdk.Client;

public sealed class SpdkClient : INVMFTargetClient
{
    private readonly ClientSettings _clientSettings;
    private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Set by InitializeService and reused by ReinitializeService; it supplies the script folder
    /// and the service path for every command.
    /// </summary>
    private ServiceInitParams _serviceParams;
    private bool _isInitialized;
    public bool IsInitialized => _isInitialized;

    /// <summary>
    /// Private, so instances come from CreateInstance. Fails at once when the settings carry no
    /// executor.
    /// </summary>
    private SpdkClient(ClientSettings clientSettings)
    {
        _clientSettings = clientSettings;
        if (_clientSettings.CommandExecutor == null)
            throw new SpdkClientException(ClientMessage.COMMANDEXECUTOR_IS_NULL);
    }

    public static SpdkClient CreateInstance(ClientSettings clientSettings)
    {
        return new SpdkClient(clientSettings);
    }

    #region basic

    /// <summary>
    /// Throws when the service is already initialized. It first clears any running service, then
    /// runs initialize_service.sh on a background task and waits at most 5 seconds for it.
    /// </summary>
    public void InitializeService(ServiceInitParams serviceParams)
    {
        if (_isInitialized) ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        _serviceParams = serviceParams;
        // Needs _serviceParams to be set on the line above. Its result is not checked, so a
        // failing clear does not stop the start.
        KillServiceIfRunning();
        _logger.Debug("Start service");

        CommandResult command = null;
        var task = Task.Run(() =>
        {
            command = _clientSettings.CommandExecutor.Execute(new CommandDescriptor
            {
                Command = $"bash {Quote(Path.Combine(serviceParams.ScriptsPath, "initialize_service.sh"))} {Quote(_serviceParams.ServicePath)} {serviceParams.AllocateMemoryInMb}"
            });
        });
        // If the script has not returned within 5 seconds, command is still null. The exit-code
        // check is then skipped and the service is marked initialized, while the task keeps
        // running.
        Task.WaitAll(new[] {task}, TimeSpan.FromSeconds(5));

        // Only exit code 1 counts as failure here, and only when stdout has text or stderr reports
        // "Initialization failed". Any other exit code leaves the service marked initialized.
        if (command?.ExitCode is 1)
        {
            if (!string.IsNullOrEmpty(command?.StdOut) || command?.StdError?.Contains("Initialization failed") is true)
            {
                _isInitialized = false;
                var result = new ScriptOutput
                {
                    Status = ExecutionStatus.Failed,
                    Result = new JArray(JToken.FromObject(new ScriptErrorResult
                        {Code = command?.ExitCode ?? 1, OtherMessage = "initialization error"}))
                };
                throw new SpdkClientException(JsonConvert.SerializeObject(result));
            }
        }

        _isInitialized = true;
    }

    /// <summary>
    /// Runs initialize_transport.sh with the JSON form of the transport type, passed unquoted.
    /// </summary>
    public void InitializeTransport(TransportTypeEnum type)
    {
        if (!_isInitialized)
        {
            _logger.Debug("Service not initialized");
            ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        }

        _logger.Debug($"Initialize protocol: {type}");
        var result = _clientSettings.CommandExecutor.Execute(new CommandDescriptor
        {
            Command = $"bash {Quote(Path.Combine(_serviceParams.ScriptsPath, "initialize_transport.sh"))} {Quote(_serviceParams.ServicePath)} {JsonConvert.SerializeObject(type)}"
        });
        ThrowExceptionIfCommandFailed(result);
    }

    /// <summary>
    /// Runs bdev_malloc_create.sh with the name, the size in MB and the block size. The returned
    /// BDev carries only the name; its size fields stay 0.
    /// </summary>
    public BDev CreateMallocBDevDevice(CreateBDevParams bDevParams)
    {
        if (!_isInitialized)
        {
            _logger.Debug("Service not initialized");
            ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        }

        _logger.Debug(
            $"Create malloc bdev device, size: {bDevParams.SizeInMb} mb, block-size: {bDevParams.BlockSize}");
        var result = _clientSettings.CommandExecutor.Execute(new CommandDescriptor
        {
            Command =
                $"bash {Quote(Path.Combine(_serviceParams.ScriptsPath, "bdev_malloc_create.sh"))} {Quote(_serviceParams.ServicePath)} {Quote(bDevParams.DeviceName)} {bDevParams.SizeInMb} {bDevParams.BlockSize}"
        });
        ThrowExceptionIfCommandFailed(result);
        return new BDev(bDevParams.DeviceName);
    }

    /// <summary>
    /// Works the same way as CreateMallocBDevDevice, but runs bdev_null_create.sh.
    /// </summary>
    public BDev CreateNullBDevDevice(CreateBDevParams bDevParams)
    {
        if (!_isInitialized)
        {
            _logger.Debug("Service not initialized");
            ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        }

        _logger.Debug(
            $"Create null bdev device, size: {bDevParams.SizeInMb} mb, block-size: {bDevParams.BlockSize}");
        var result = _clientSettings.CommandExecutor.Execute(new CommandDescriptor
        {
            Command =
                $"bash {Quote(Path.Combine(_serviceParams.ScriptsPath, "bdev_null_create.sh"))} {Quote(_serviceParams.ServicePath)} {Quote(bDevParams.DeviceName)} {bDevParams.SizeInMb} {bDevParams.BlockSize}"
        });
        ThrowExceptionIfCommandFailed(result);
        return new BDev(bDevParams.DeviceName);
    }

    /// <summary>
    /// Runs bdev_create_ha.sh, then reads the new device back by HA_Name. The result is therefore
    /// null when the script succeeds but the lookup does not find the device.
    /// </summary>
    public HABDev CreateHA(CreateHAParams haParams)
    {
        if (!_isInitialized)
        {
            _logger.Debug("Service not initialized");
            ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        }

        var result = _clientSettings.CommandExecutor.Execute(new CommandDescriptor
        {
            Command =
                $"bash {Quote(Path.Combine(_serviceParams.ScriptsPath, "bdev_create_ha.sh"))} {Quote(_serviceParams.ServicePath)} {haParams.DeviceId} {Quote(haParams.HeaderPath)} {Quote(haParams.NQN)} {Quote(haParams.DeviceName)} {JsonConvert.SerializeObject(haParams.Type)} {Quote(haParams.HA_Name)} {haParams.LocalNodeId} {haParams.RemoteNodeId} {Quote(haParams.LocalIp)} {Quote(haParams.PartnerIp)}"
        });
        ThrowExceptionIfCommandFailed(result);
        _logger.Debug($"HA {haParams.DeviceName} successfully created");

        return GetHAInfo(haParams.HA_Name);
    }

    /// <summary>
    /// Lists the bdevs in the JSON array that bdev_get.sh prints; a null filter keeps every device.
    /// </summary>
    public IEnumerable<BDev> GetBDevs(Func<BDev, bool> filter = null)
    {
        if (!_isInitialized)
        {
            _logger.Debug("Service not initialized");
            ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        }

        filter ??= bDev => true;

        _logger.Debug("Get bdevs devices");
        var result = _clientSettings.CommandExecutor.Execute(new CommandDescriptor
        {
            Command = $"bash {Quote(Path.Combine(_serviceParams.ScriptsPath, "bdev_get.sh"))} {Quote(_serviceParams.ServicePath)}"
        });
        ThrowExceptionIfCommandFailed(result);
        // A stdout of "null" deserializes to null and gives an empty list. The filter runs lazily,
        // when the caller enumerates the result.
        var bdevs = JsonConvert.DeserializeObject<List<BDev>>(result.StdOut) ?? Enumerable.Empty<BDev>();

        _logger.Debug("GetBDevs result: " + JsonConvert.SerializeObject(bdevs));
        return bdevs.Where(filter);
    }

    /// <summary>
    /// Returns null for an unknown device instead of throwing.
    /// </summary>
    public HABDev GetHAInfo(string deviceName)
    {
        if (!_isInitialized)
        {
            _logger.Debug("Service not initialized");
            ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        }

        _logger.Debug($"Get HA information by name: {deviceName}");
        var result = _clientSettings.CommandExecutor.Execute(new CommandDescriptor
        {
            Command = $"bash {Quote(Path.Combine(_serviceParams.ScriptsPath, "bdev_ha_info.sh"))} {Quote(_serviceParams.ServicePath)} {Quote(deviceName)}"
        });

        // Checked before the exit code, so the not-found text wins even when the script also
        // fails.
        if (result?.StdOut?.Contains("Can't find specified Ha device") is true)
            return null;

        ThrowExceptionIfCommandFailed(result);
        var device = JsonConvert.DeserializeObject<HABDev>(result.StdOut);
        // The JSON carries no name, so the requested one is stored.
        device.Name = deviceName;
        return device;
    }

    /// <summary>
    /// Runs bdev_delete.sh with the device name; a failure throws.
    /// </summary>
    public void DeleteBDev(string bDevName)
    {
        if (!_isInitialized)
        {
            _logger.Debug("Service not initialized");
            ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        }

        _logger.Debug("Delete bdev device: " + bDevName);
        var result = _clientSettings.CommandExecutor.Execute(new CommandDescriptor
        {
            Command = "bash " + Quote(Path.Combine(_serviceParams.ScriptsPath, "bdev_delete.sh")) + " " +
                      Quote(_serviceParams.ServicePath) + " " + Quote(bDevName)
        });
        ThrowExceptionIfCommandFailed(result);
        _logger.Debug("bdev_delete.sh successfully delete device: " + bDevName);
    }

    /// <summary>
    /// Starts the service again with the parameters of the last InitializeService, so changed
    /// settings of the service are taken up.
    /// </summary>
    public void ReinitializeService()
    {
        // Needs a previous InitializeService call. Clearing the flag lets InitializeService pass
        // its already-initialized check, and InitializeService clears the running service before
        // starting it again.
        if (_serviceParams == null) ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        _isInitialized = false;
        InitializeService(_serviceParams);
    }

    /// <summary>
    /// Returns the configuration the service was started with (subsystems and their RPC calls).
    /// </summary>
    public SpdkInitialConfig GetSpdkInitialConfig()
    {
        if (!_isInitialized)
        {
            _logger.Debug("Service not initialized");
            ThrowExceptionByClient(ClientMessage.SERVICE_NOT_INITIALIZED);
        }

        // The script's stdout is deserialized as is; a failing exit code throws first.
        var result = _clientSettings.CommandExecutor.Execute(new CommandDescriptor
        {
            Command = $"bash {Quote(Path.Combine(_serviceParams.ScriptsPath, ScriptNames.GetInitialConfigBashFile))} {Quote(_serviceParams.ServicePath)}"
        });
        ThrowExceptionIfCommandFailed(result);
        return JsonConvert.DeserializeObject<SpdkInitialConfig>(result.StdOut);
    }

    private void KillServiceIfRunning()
    {
        _logger.Debug("Clear nvmf service in vm");
        // ServicePath is passed twice, as both the first and the second argument.
        _clientSettings.CommandExecutor.Execute(new CommandDescriptor
        {
            Command = $"bash {Quote(Path.Combine(_serviceParams.ScriptsPath, "clear_service.sh"))} {Quote(_serviceParams.ServicePath)} {Quote(_serviceParams.ServicePath)}"
        });
    }

    public void LoadConfig(string configPath)
    {
        _logger.Debug("LoadConfig, path: " + configPath);
    }

    public void SaveConfig(string configPath)
    {
        _logger.Debug("SaveConfig, path: " + configPath);
    }

    /// <summary>
    /// POSIX single-quoting: each ' becomes '\'' so the shell joins the pieces back together, e.g.
    /// O'Neil → 'O'\''Neil'. Null gives an empty string, so the script receives one argument fewer
    /// and the later arguments shift left.
    /// </summary>
    private static string Quote(string value)
    {
        return value == null ? string.Empty : "'" + value.Replace("'", "'\\''") + "'";
    }

    #endregion

    #region exceptionHandler

    /// <summary>
    /// Returns null on exit code 0. Otherwise it throws, or returns the failure when castException
    /// is false.
    /// </summary>
    private ScriptOutput ThrowExceptionIfCommandFailed(CommandResult commandResult, bool castException = true)
    {
        return ScriptResultHandler.ErrorHandler(commandResult, castException);
    }

    /// <summary>
    /// Wraps a client-side error in the same ScriptOutput JSON as script failures, with code -1 by
    /// default, so callers parse one format.
    /// </summary>
    private void ThrowExceptionByClient(string message, int code = -1)
    {
        var response = new ScriptOutput
        {
            Status = ExecutionStatus.Failed,
            Result = new JArray(JToken.FromObject(new ScriptErrorResult {Code = code, OtherMessage = message}))
        };
        throw new SpdkClientException(JsonConvert.SerializeObject(response));
    }

    #endregion
}
