/*
 * Exposes file-share, task, log-settings and virtual tape library operations as plugin command
 * handlers, and forwards each one to _frontController or _logService. Most handlers build a
 * command context from the incoming execution context, make one service call, and wrap the outcome
 * in an operation result. Failures are logged with message and stack trace and returned as an
 * unsuccessful result rather than thrown. File-share handlers share two wrappers that also turn
 * FileShareManagerException states into numeric final states through CommonConversion.
 * Asynchronous controller calls are blocked on with GetAwaiter().GetResult(), so every public
 * handler stays synchronous.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Log.Extenssions;
using LanroLia.DTO;
using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;
using LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement;
using LanroLia.Platform.Plugin.VSAManagement.LogsManagement;
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement;

public partial class VSAManagerPlugin : PlatformPlugin, IVSAManager
{
    #region FileShares

    /// <summary>
    /// Runs a synchronous file-share operation between start and finish debug logs and converts any
    /// exception into a failed result. The operation gets a fresh CommandContext carrying the
    /// caller's cancel token, progress reporter and metadata, so controller calls can observe
    /// cancellation and report progress. The finish log is written only on success, because an
    /// exception skips it.
    /// </summary>
    private DtoOperationResult ProcessFileSharesOperation(ICommandExecutionContext context,
        Func<ICommandContext, DtoOperationResult> operation,
        [CallerMemberName] string methodName = null)
    {
        try
        {
            Logger.DebugMethodStarted(methodName);
            // The lambda receives this context rather than the execution context, so controller
            // methods only see the ICommandContext surface.
            ICommandContext cmdContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
            var result = operation(cmdContext);
            Logger.DebugMethodFinished(methodName);

            return result;
        }
        catch (Exception ex)
        {
            // Defaults to 500 for any failure. It is replaced only when the exception is a
            // FileShareManagerException whose State is a key in CommonConversion. For example, a
            // FileShareManagerException with an unmapped State, or an InvalidOperationException,
            // both end up as 500.
            var state = 500;
            var message = ex.Message;

            if (ex is FileShareManagerException fmex && CommonConversion.ContainsKey(fmex.State))
            {
                state = CommonConversion[fmex.State];
            }

            Logger.Error($"Failed to perform operation '{methodName}'. (Error:'{ex.Message}')");
            Logger.Debug("Stack Trace: " + ex.StackTrace);
            // The exception message fills both the result message and the final state's Message.
            // The returned object reports failure, so callers must inspect it instead of expecting
            // an exception.
            return new DtoOperationResult(false, ex.Message,
                new DtoFinalState<int> { State = state, Message = message }, false, true);
        }
    }

    /// <summary>
    /// Asynchronous twin of ProcessFileSharesOperation with the same logging and error mapping.
    /// Because the operation is awaited inside the try, faults of the returned task are caught here
    /// as well, and the task this method returns completes with a failed result instead of
    /// faulting.
    /// </summary>
    private async Task<DtoOperationResult> ProcessFileSharesOperationAsync(ICommandExecutionContext context,
        Func<ICommandContext, Task<DtoOperationResult>> operation,
        [CallerMemberName] string methodName = null)
    {
        try
        {
            Logger.DebugMethodStarted(methodName);
            ICommandContext cmdContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
            var retVal = await operation(cmdContext);
            Logger.DebugMethodFinished(methodName);
            
            return retVal;
        }
        catch (Exception ex)
        {
            int state = 500;
            var message = ex.Message;

            if (ex is FileShareManagerException fmex && CommonConversion.ContainsKey(fmex.State))
            {
                state = CommonConversion[fmex.State];
            }

            Logger.Error($"Failed to perform operation '{methodName}'. (Error:'{ex.Message}')");
            Logger.Debug("Stack Trace: " + ex.StackTrace);
            return new DtoOperationResult(false, ex.Message,
                new DtoFinalState<int> { State = state, Message = message }, false, true);
        }
    }

    /// <summary>
    /// Wraps the controller's user sequence in a DtoList. It passes true as the second argument to
    /// Completed, where the other file-share handlers pass false.
    /// </summary>
    [PluginCommandHandler("GetAvailableUsersSMB", new[] { "account" })]
    public DtoOperationResult GetAvailableUsersSMB(string nodeId, ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext =>
                    DtoOperationResult.Completed(
                        new DtoList<DtoUserInfoSMB>(_frontController
                            .GetAvailableUsersSMB(nodeId, cmdContext)), true),
                methodName: nameof(GetAvailableUsersSMB));
    

    [PluginCommandHandler("GetFileSharesDefaults", new[] { "storage" })]
    public DtoOperationResult GetFileSharesDefaults(string nodeId, ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext =>
                    DtoOperationResult.Completed(_frontController
                        .GetFileSharesDefaults(nodeId, cmdContext), false),
                methodName: nameof(GetFileSharesDefaults));

    /// <summary>
    /// The controller's share collection is wrapped in a DtoList so the whole list travels as one
    /// result payload.
    /// </summary>
    [PluginCommandHandler("GetFileShares", new[] { "storage" })]
    public DtoOperationResult GetFileShares(string nodeId, ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext
                    => DtoOperationResult.Completed(
                        new DtoList<DtoFileShareInfo>(_frontController
                            .GetFileShares(nodeId, cmdContext)), false),
                methodName: nameof(GetFileShares));

    [PluginCommandHandler("GetFileShareSMB", new[] { "storage" })]
    public DtoOperationResult GetFileShareSMB(string nodeId, string shareId, ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext
                    => DtoOperationResult.Completed(_frontController
                        .GetFileShareSMB(nodeId, shareId, cmdContext), false),
                methodName: nameof(GetFileShareSMB));

    [PluginCommandHandler("GetFileShareNFS", new[] { "storage" })]
    public DtoOperationResult GetFileShareNFS(string nodeId, string shareId, ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext
                    => DtoOperationResult.Completed(_frontController
                        .GetFileShareNFS(nodeId, shareId, cmdContext), false),
                methodName: nameof(GetFileShareNFS));

    /// <summary>
    /// Creation goes through the asynchronous wrapper and is then waited on synchronously. The
    /// wrapper already converts failures into a result, so GetResult returns that failed result
    /// instead of rethrowing.
    /// </summary>
    [PluginCommandHandler("CreateFileShareSMB", new[] { "storage" }, true)]
    public DtoOperationResult CreateFileShareSMB(DtoFileShareCreateParamsSMB pars, ICommandExecutionContext context)
    {
        var res = ProcessFileSharesOperationAsync(context, async cmdContext => DtoOperationResult.Completed(
                            await _frontController.CreateFileShareSMBAsync(pars, cmdContext), false),
                methodName: nameof(CreateFileShareSMB))
            .GetAwaiter().GetResult();
        return res;
    }

    [PluginCommandHandler("CreateFileShareNFS", new[] { "storage" }, true)]
    public DtoOperationResult CreateFileShareNFS(DtoFileShareCreateParamsNFS pars, ICommandExecutionContext context)
    {
        var res = ProcessFileSharesOperationAsync(context, async cmdContext => DtoOperationResult.Completed(
                            await _frontController.CreateFileShareNfsAsync(pars, cmdContext), false),
                methodName: nameof(CreateFileShareNFS))
            .GetAwaiter().GetResult();
        return res;
    }

    /// <summary>
    /// Unlike creation, updates call synchronous controller methods, so they use the synchronous
    /// wrapper.
    /// </summary>
    [PluginCommandHandler("UpdateFileShareSMB", new[] { "storage" }, true)]
    public DtoOperationResult UpdateFileShareSMB(DtoFileShareUpdateParamsSMB pars, ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext
                    => DtoOperationResult.Completed(_frontController
                        .UpdateFileShareSMB(pars, cmdContext), false),
                methodName: nameof(UpdateFileShareSMB));

    [PluginCommandHandler("UpdateFileShareNFS", new[] { "storage" }, true)]
    public DtoOperationResult UpdateFileShareNFS(DtoFileShareUpdateParamsNFS pars, ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext
                    => DtoOperationResult.Completed(_frontController
                        .UpdateFileShareNFS(pars, cmdContext), false),
                methodName: nameof(UpdateFileShareNFS));

    /// <summary>
    /// The controller call returns nothing, so success is reported as final state 204. A failure
    /// inside RemoveFileShare leaves through the wrapper's catch and gets the mapped or 500 state
    /// instead.
    /// </summary>
    [PluginCommandHandler("RemoveFileShare", new[] { "storage" }, true)]
    public DtoOperationResult RemoveFileShare(DtoFileShareDeleteParams pars, ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext =>
                {
                    _frontController.RemoveFileShare(pars, cmdContext);

                    return DtoOperationResult.Completed(new DtoFinalState<int> { State = 204 },
                        false);
                },
                methodName: nameof(RemoveFileShare));

    [PluginCommandHandler("ReservateFileShare", new[] { "storage" }, true)]
    public DtoOperationResult ReservateFileShare(DtoFileShareReservationParams pars, ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext =>
                    DtoOperationResult.Completed(_frontController
                        .ReservateFileShare(pars, cmdContext), false),
                methodName: nameof(ReservateFileShare)
            );

    /// <summary>
    /// The command is registered as GetFileShareReservationsSMB, but logs show the method name
    /// passed through nameof. The boolean answer becomes DtoFileShareFinal.Success when
    /// reservations exist and NotFoundFileShare otherwise. In this handler a false answer is not an
    /// error, and the result is still completed.
    /// </summary>
    [PluginCommandHandler("GetFileShareReservationsSMB", new[] { "storage" })]
    public DtoOperationResult HasFileShareReservationsSMB(string nodeId,
        ICommandExecutionContext context)
        => ProcessFileSharesOperation(context, cmdContext
                => DtoOperationResult.Completed(new DtoFileShareResult
                {
                    State = _frontController.HasFileShareReservationsSMB(nodeId, cmdContext)
                        ? DtoFileShareFinal.Success
                        : DtoFileShareFinal.NotFoundFileShare
                }, false),
            methodName: nameof(HasFileShareReservationsSMB)
        );

    /// <summary>
    /// Mirrors HasFileShareReservationsSMB for NFS, with the same mapping of true to Success and
    /// false to NotFoundFileShare.
    /// </summary>
    [PluginCommandHandler("GetFileShareReservationsNFS", new[] { "storage" })]
    public DtoOperationResult HasFileShareReservationsNFS(string nodeId,
        ICommandExecutionContext context)
        => ProcessFileSharesOperation(context, cmdContext
                => DtoOperationResult.Completed(new DtoFileShareResult
                {
                    State = _frontController.HasFileShareReservationsNFS(nodeId, cmdContext)
                        ? DtoFileShareFinal.Success
                        : DtoFileShareFinal.NotFoundFileShare
                }, false),
            methodName: nameof(HasFileShareReservationsNFS)
        );

    /// <summary>
    /// Like RemoveFileShare, a void controller call whose success is reported as state 204.
    /// </summary>
    [PluginCommandHandler("RemoveFileShareReservation", new[] { "storage" }, true)]
    public DtoOperationResult RemoveFileShareReservation(DtoFileShareReservationDeleteParams pars,
        ICommandExecutionContext context) =>
            ProcessFileSharesOperation(context, cmdContext =>
                {
                    _frontController.RemoveFileShareReservation(pars, cmdContext);

                    return DtoOperationResult.Completed(new DtoFinalState<int> { State = 204 },
                        false);
                },
                methodName: nameof(RemoveFileShareReservation));

    #endregion

    #region Tasks

    /// <summary>
    /// Task handlers do not use the file-share wrappers. They catch exceptions themselves and
    /// return results that carry GetReturnReferenceValue(context.Metadata) instead of a numeric
    /// final state.
    /// </summary>
    [PluginCommandHandler("GetPagedTasks", new[] { "console" })]
    public DtoOperationResult GetPagedTasks(DtoPaginationParams pagination, string nodeId,
        ICommandExecutionContext context)
    {
        var cmdContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

        try
        {
            // Only the awaiter is taken here. The blocking GetResult call happens inside the
            // Completed call below, which is still inside the try, so a faulted task is caught by
            // this handler.
            var res = _frontController.GetTasksAsync(pagination, nodeId, cmdContext).GetAwaiter();
            // The paged task list is wrapped in DtoContainerList, and the reference value comes
            // from the request metadata.
            return DtoOperationResult.Completed(new DtoContainerList<DtoTask>(res.GetResult()),
                GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception ex)
        {
            Logger.Error($"Failed to get tasks. (Error:'{ex.Message}')");
            Logger.Debug("Stack Trace: " + ex.StackTrace);
            return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    [PluginCommandHandler("GetTask", new[] { "console" })]
    public DtoOperationResultBase<string> GetTask(string taskId, ICommandExecutionContext context)
    {
        var cmdContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

        try
        {
            // The controller's GetTask takes only the id, so the command context built above does
            // not reach it.
            var res = _frontController.GetTask(taskId).GetAwaiter();
            // Returns a string-typed result, unlike the other handlers here, which return
            // DtoOperationResult.
            return DtoOperationResultBase<string>.Completed(res.GetResult(),
                GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception ex)
        {
            Logger.Error($"Failed to get task. (Error:'{ex.Message}')");
            Logger.Debug("Stack Trace: " + ex.StackTrace);
            return new DtoOperationResultBase<string>(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    [PluginCommandHandler("CancelTask", new[] { "console" }, true)]
    public DtoOperationResult CancelTask(string taskId, ICommandExecutionContext context)
    {
        var cmdContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

        try
        {
            // The cancel request is made synchronously, and success carries no payload, only the
            // reference value.
            _frontController.CancelTask(taskId);
            return DtoOperationResult.Completed(returnReferenceData: GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception ex)
        {
            Logger.Error($"Failed to cancel task. (Error:'{ex.Message}')");
            Logger.Debug("Stack Trace: " + ex.StackTrace);
            return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    #endregion

    #region Logs

    /// <summary>
    /// The full execution context is passed to the log service, and its result is returned
    /// unchanged. This handler only adds exception handling around that call.
    /// </summary>
    [PluginCommandHandler("ZipAndSaveLogs", new[] { "system" }, true)]
    public DtoOperationResult ZipAndSaveLogs(DtoSaveZipLogsSettings saveZipLogsSettings,
        ICommandExecutionContext context)
    {
        Logger.Info($"Start to save logs.");

        try
        {
            // Any failed result the service returns itself is passed through as is. Only thrown
            // exceptions are turned into results here.
            return _logService.ZipAndSaveLogs(saveZipLogsSettings, context);
        }
        catch (Exception ex)
        {
            Logger.Error($"Failed to save logs. (Error:'{ex.Message}')");
            Logger.Debug("Stack Trace: " + ex.StackTrace);
            return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    [PluginCommandHandler("SetLogsSettings", new[] { "system" }, true)]
    public DtoOperationResult SetLogsSettings(DtoLogSettings logsSettings,
        ICommandExecutionContext context)
    {
        Logger.Info($"Set logs settings.");
            
        try
        {
            // The settings object goes to the service without a command context, and the service's
            // own result is returned directly.
            return _logService.SetLogSettings(logsSettings);
        }
        catch (Exception ex)
        {
            Logger.Error($"Failed to set logs settings. (Error:'{ex.Message}')");
            Logger.Debug("Stack Trace: " + ex.StackTrace);
            return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    [PluginCommandHandler("GetLogsSettings", new[] { "system" })]
    public DtoOperationResult GetLogsSettings(ICommandExecutionContext context)
    {
        Logger.Info($"Set logs settings.");

        try
        {
            // The settings returned by the service are wrapped in a completed result with the
            // metadata reference value.
            return DtoOperationResult.Completed(_logService.GetLogSettings(),
                GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception ex)
        {
            Logger.Error($"Failed to set logs settings. (Error:'{ex.Message}')");
            Logger.Debug("Stack Trace: " + ex.StackTrace);
            return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    #endregion
    
    #region VTL
    
    /// <summary>
    /// VTL handlers keep the start and finish debug logs in try/finally, so the finish log is
    /// written on both the success and the failure path. Only the controller call sits in the inner
    /// try. An exception while mapping devices is not turned into a failed result and propagates to
    /// the caller.
    /// </summary>
    [PluginCommandHandler("GetVTLDevices", new[] { "storage" })]
    public DtoOperationResult GetVTLDevices(string nodeId, ICommandExecutionContext context)
    {
        Logger.DebugMethodStarted();

        try
        {
            // The command context comes from GetCommandContext rather than being built inline as
            // in the file-share and task handlers.
            ICommandContext cmdContext = GetCommandContext(context);
            List<DtoStorageVTLDevice> result = [];

            try
            {
                result = _frontController.GetVTLDevicesAsync(nodeId, cmdContext).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error($"GetVTLDevices failed : {ex.Message}");
                Logger.Debug("Stack Trace: " + ex.StackTrace);
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }

            // Each storage-layer VTL device is mapped to the plugin's DtoVTLDevice through
            // _componentsModelMapper before the list is returned.
            return DtoOperationResult.Completed(
                new DtoList<DtoVTLDevice>(result.Select(x => _componentsModelMapper.Map<DtoVTLDevice>(x)).ToList()),
                GetReturnReferenceValue(context.Metadata));
        }
        finally
        {
            Logger.DebugMethodFinished();
        }
    }

    /// <summary>
    /// Success carries only returnReferenceData true and no payload, and the request metadata is
    /// used only on the failure path.
    /// </summary>
    [PluginCommandHandler("CreateVTLDevice", new[] { "storage" })]
    public DtoOperationResult CreateVTLDevice(DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandExecutionContext context)
    {
        Logger.DebugMethodStarted();

        try
        {
            ICommandContext cmdContext = GetCommandContext(context);

            try
            {
                _frontController.CreateVTLDeviceAsync(createVTLDeviceParams, cmdContext).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error($"CreateVTLDevice failed : {ex.Message}");
                Logger.Debug("Stack Trace: " + ex.StackTrace);
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }

            return DtoOperationResult.Completed(returnReferenceData: true);
        }
        finally
        {
            Logger.DebugMethodFinished();
        }
    }
    
    /// <summary>
    /// The command name is passed to the debug logs as a literal because it differs from the method
    /// name, which keeps log entries matched to the registered command.
    /// </summary>
    [PluginCommandHandler("ChangeWriteProtectOfTape", new[] { "storage" })]
    public DtoOperationResult WriteProtectOfTape(DtoWriteProtectTapeParams writeProtectTapeParams, ICommandExecutionContext context)
    {
        Logger.DebugMethodStarted("ChangeWriteProtectOfTape");

        try
        {
            ICommandContext cmdContext = GetCommandContext(context);

            try
            {
                _frontController.WriteProtectOfTapesAsync(writeProtectTapeParams, cmdContext).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error($"ChangeWriteProtectOfTape failed : {ex.Message}");
                Logger.Debug("Stack Trace: " + ex.StackTrace);
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }

            return DtoOperationResult.Completed(returnReferenceData: true);
        }
        finally
        {
            Logger.DebugMethodFinished("ChangeWriteProtectOfTape");
        }
    }

    /// <summary>
    /// Fetches every VTL device on the node and picks the one whose Id equals vtlId. It returns
    /// that device's name and its tapes' barcodes. If the node has no devices or none matches, the
    /// outputs stay an empty list and an empty string, which callers treat as having no tapes.
    /// Errors from the controller call are not caught here.
    /// </summary>
    private void GetVtlDeviceTapesName(string vtlId, string nodeId,
        ICommandContext context, out List<string> tapes, out string vtlName)
    {
        tapes = new List<string>();
        vtlName = string.Empty;

        List<DtoStorageVTLDevice> vtls = _frontController.GetVTLDevicesAsync(nodeId, context).GetAwaiter().GetResult();

        if (vtls.Count > 0)
        {
            var vtl = vtls.FirstOrDefault(x => x.Id == vtlId);
            if (vtl != null)
            {
                vtlName = vtl.Name;
                // Barcodes are appended in the order they appear in TapesInfo.
                tapes.AddRange(vtl.TapesInfo.Select(x => x.Barcode).ToList());
            }
        }
    }
    
    /// <summary>
    /// Records which tapes the add created by taking barcode snapshots before and after the
    /// controller call. The three calls must run in this order: the first snapshot has to come
    /// before the add so that existing barcodes are excluded.
    /// </summary>
    [PluginCommandHandler("CreateVTLTape", new[] { "storage" })]
    public DtoOperationResult AddVtlTape(string vtlId, string nodeId, DtoAddVTLTapeParams addVTLTapeParams, ICommandExecutionContext context)
    {
        Logger.DebugMethodStarted("CreateVTLTape");

        try
        {
            ICommandContext cmdContext = GetCommandContext(context);

            try
            {
                GetVtlDeviceTapesName(vtlId, nodeId, cmdContext, out var before, out var entityName);
                _frontController.AddVtlTapeAsync(vtlId, nodeId, addVTLTapeParams, cmdContext).GetAwaiter().GetResult();
                // The second call overwrites entityName with the name read after the add, so a
                // renamed or newly matched device shows its current name.
                GetVtlDeviceTapesName(vtlId, nodeId, cmdContext, out var after, out entityName);

                // Except keeps barcodes present only after the add, with duplicates removed. For
                // example, before [T01, T02] and after [T01, T02, T03, T04] give [T03, T04].
                var result = after.Except(before).ToList();

                // When the diff is empty, for example when the device cannot be found so both
                // snapshots are empty, the metadata is left unchanged.
                if (result.Count > 0)
                {
                    // With device name VTL1 and new tapes T03 and T04, entity_name becomes "VTL1:
                    // T03, T04".
                    cmdContext.Metadata.TryChangeData("entity_name", $"{entityName}: " + string.Join(", ", result));
                }
            }
            catch (Exception ex)
            {
                // A failure in either snapshot or in the add returns a failed result. If the add
                // succeeded but the second snapshot threw, the tapes exist even though the result
                // reports failure.
                Logger.Error($"CreateVTLTape failed : {ex.Message}");
                Logger.Debug("Stack Trace: " + ex.StackTrace);
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }

            return DtoOperationResult.Completed(returnReferenceData: true);
        }
        finally
        {
            Logger.DebugMethodFinished("CreateVTLTape");
        }
    }
    
    #endregion
}
