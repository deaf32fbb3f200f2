/*
 * Exposes plugin command handlers for VTL tapes and devices, appliance configuration export and
 * import, node locks, external events and vCenter plugin operations, each forwarding to
 * _frontController and turning its outcome into a DtoOperationResult. Most handlers build an
 * ICommandContext from the execution context's cancel token, progress and metadata, then block on
 * the controller's asynchronous call. On an exception they log the message and stack trace and
 * return a failed result instead of throwing. The vCenter handlers share this pattern through
 * ProcessVCenterPluginOperation. Private helpers build the model mappers, choose the return
 * reference flag and create command contexts, and a static table maps file share outcomes to
 * HTTP-style status codes.
 */
using AutoMapper;
using Microsoft.Extensions.Logging.Abstractions;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.Log.Extenssions;
using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.DTO.DistributedLock;
using LanroLia.Platform.Plugin.VSAManagement.DTO.EventBus;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;
using LanroLia.Platform.Plugin.VSAManagement.DTO.VCenterPlugin;
using LanroLia.Platform.Plugin.VSAManagement.Mappers;
using LanroLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// Represents VSA Management plugin. Responsible for communication between MiveRel Control Center console client and
    /// MiveRel VSA virtual appliance
    /// </summary>
    public partial class VSAManagerPlugin : PlatformPlugin, IVSAManager
    {
        #region IVSAManagementPlugin members

        /// <summary>
        /// Move vtl tape between vtl devices.
        /// </summary>
        /// <param name="moveVTLTapeParams">Parameters for move process.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Results of move tape target.</returns>
        [PluginCommandHandler("MoveVTLTape", new[] { "storage" }, false)]
        public DtoOperationResult MoveVTLTapes(
            DtoMoveVTLTapeParams moveVTLTapeParams,
            ICommandExecutionContext context)
        {
            // The outer try/finally writes the finished-log entry on every exit path. That
            // includes the early return from the inner catch and an exception thrown while the
            // command context is being built.
            Logger.DebugMethodStarted("MoveVTLTape");
            try
            {
                // Built outside the inner try, so a failure here is not turned into a failed
                // result and instead propagates to the caller.
                var cmdContext = GetCommandContext(context);

                try
                {
                    // Blocks on the asynchronous controller call. GetResult rethrows the task's
                    // own exception rather than an AggregateException, so the catch below logs and
                    // returns the real message.
                    _frontController.MoveVTLTapesAsync(moveVTLTapeParams, cmdContext).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    Logger.Error($"MoveVTLTape failed : {ex.Message}");
                    Logger.Debug($"Stack Trace: {ex.StackTrace}");

                    // The failure carries the exception message as its error text, plus the return
                    // reference flag from the metadata, or the default when the metadata is null.
                    return new DtoOperationResult(
                            false,
                            ex.Message,
                            GetReturnReferenceValue(context.Metadata));
                }

                // Success carries no payload, and true is passed directly as the second argument
                // instead of being read from the metadata.
                return DtoOperationResult.Completed(null, true);
            }
            finally
            {
                Logger.DebugMethodFinished("MoveVTLTape");
            }
        }

        /// <summary>
        /// Deletes vtl tapes from virtual vtl device.
        /// </summary>
        /// <param name="deleteVtlTapesParams">Parameters for vtl tape deletion.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Operation result of deletion.</returns>
        [PluginCommandHandler("DeleteVtlTapes", new[] { "storage" }, false)]
        public DtoOperationResult DeleteVtlTapes(
            DtoDeleteVtlTapesParams deleteVtlTapesParams,
            ICommandExecutionContext context)
        {
            // Same structure as MoveVTLTapes: the finally writes the finished-log entry whether
            // the deletion succeeds, fails, or the context cannot be built.
            Logger.DebugMethodStarted("DeleteVtlTapes");
            try
            {
                var cmdContext = GetCommandContext(context);

                try
                {
                    // Any exception from the deletion, including one surfaced from a faulted task,
                    // is logged and returned as a failed result with its message.
                    _frontController.DeleteVtlTapesAsync(deleteVtlTapesParams, cmdContext).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    Logger.Error($"DeleteVtlTapes failed : {ex.Message}");
                    Logger.Debug($"Stack Trace: {ex.StackTrace}");

                    return new DtoOperationResult(
                            false,
                            ex.Message,
                            GetReturnReferenceValue(context.Metadata));
                }

                return DtoOperationResult.Completed(null, true);
            }
            finally
            {
                Logger.DebugMethodFinished("DeleteVtlTapes");
            }
        }

        /// <summary>
        /// Deletes vtl device.
        /// </summary>
        /// <param name="deleteVTLDeviceParams">Parameters for vtl device deletion.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Operation result of deletion.</returns>
        [PluginCommandHandler("DeleteVTLDevice", new[] { "storage" }, false)]
        public DtoOperationResult DeleteVTLDevice(
            DtoDeleteVTLDeviceParams deleteVTLDeviceParams,
            ICommandExecutionContext context)
        {
            // Start and finish logging bracket the whole handler through the try/finally below.
            Logger.DebugMethodStarted("DeleteVTLDevice");
            try
            {
                var cmdContext = GetCommandContext(context);

                try
                {
                    // Waits synchronously on the device deletion, so the handler returns only
                    // after the controller task completes or throws.
                    _frontController.DeleteVTLDeviceAsync(deleteVTLDeviceParams, cmdContext).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    Logger.Error($"DeleteVTLDevice failed : {ex.Message}");
                    Logger.Debug($"Stack Trace: {ex.StackTrace}");

                    return new DtoOperationResult(
                            false,
                            ex.Message,
                            GetReturnReferenceValue(context.Metadata));
                }

                return DtoOperationResult.Completed(null, true);
            }
            finally
            {
                Logger.DebugMethodFinished("DeleteVTLDevice");
            }
        }

        /// <summary>
        /// Collects storage configuration.
        /// </summary>
        /// <param name="context">Execution context.</param>
        /// <returns>Operation result.</returns>
        [PluginCommandHandler("GetApplianceConfig", new[] { "storage" }, false)]
        public DtoOperationResult GetApplianceConfiguration(ICommandExecutionContext context)
        {
            // This handler has no start or finish debug logging. The context is built before the
            // try, so a failure here propagates instead of becoming a failed result.
            var cmdContext = GetCommandContext(context);

            // Placeholder that the controller's result replaces on success; the failure path
            // returns before it is used.
            var applianceConfiguration = new DtoStorageConfiguration();

            try
            {
                applianceConfiguration = _frontController.GetApplianceConfiguration(cmdContext)
                                                         .GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error($"GetApplianceConfig failed : {ex.Message}");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                // The client receives a generic message, and the actual exception text is only
                // written to the logs.
                return new DtoOperationResult(
                        false,
                        "Unknown error.",
                        GetReturnReferenceValue(context.Metadata));
            }

            // The collected configuration becomes the payload, with the return reference flag
            // taken from the metadata.
            return DtoOperationResult.Completed(applianceConfiguration, GetReturnReferenceValue(context.Metadata));
        }

        /// <summary>
        /// Imports storage configuration.
        /// </summary>
        /// <param name="configuration">A storage entities.</param>
        /// <param name="context">Execution context.</param>
        /// <returns>Operation result.</returns>
        [PluginCommandHandler("ImportApplianceConfig", new[] { "storage" }, false)]
        public DtoOperationResult ImportApplianceConfig(
            DtoStorageConfiguration configuration,
            ICommandExecutionContext context)
        {
            var cmdContext = GetCommandContext(context);

            // Placeholder that the controller response replaces; it is never returned on the
            // failure path.
            var result = new DtoApplainceConfigurationResponse();
            try
            {
                // The import call is synchronous, so no awaiter is involved. Its response,
                // including any success flag it sets itself, is returned unchanged.
                result = _frontController.ImportApplianceConfiguration(configuration, cmdContext);
            }
            catch (Exception ex)
            {
                Logger.Error($"ImportApplianceConfig failed : {ex.Message}");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                // A failure is reported as a completed command whose payload has OperationSuccess
                // false and the exception message. Callers must therefore inspect the payload, not
                // the result status, to detect a failed import.
                return DtoOperationResult.Completed(
                        new DtoApplainceConfigurationResponse
                        {
                            OperationSuccess = false,
                            Message = ex.Message
                        },
                        GetReturnReferenceValue(context.Metadata));
            }

            return DtoOperationResult.Completed(result, GetReturnReferenceValue(context.Metadata));
        }

        /// <summary>
        /// Acquire current node lock.
        /// </summary>
        /// <param name="lockDescriptor">Lock owner descriptor.</param>
        /// <param name="context">Data execution environment context.</param>
        /// <returns>Completed result or failed.</returns>
        [PluginCommandHandler("AcquireLock", new[] { "storage" }, true)]
        public DtoOperationResult AcquireLock(DtoLockDescriptor lockDescriptor, ICommandExecutionContext context)
        {
            var cmdCtx = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Acquire lock on current node.");

                // The lock descriptor goes straight to the controller without a command context,
                // and whatever the controller returns becomes the result payload.
                return DtoOperationResult.Complete(_frontController.AcquireLock(lockDescriptor));
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to acquire lock on current node. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                // A failure to acquire is returned as a failed result carrying the exception
                // message, not rethrown.
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata));
            }
        }

        /// <summary>
        /// Release current node lock.
        /// </summary>
        /// <param name="lockUid">Lock identity.</param>
        /// <param name="context">Data execution environment context.</param>
        /// <returns>Completed result or failed.</returns>
        [PluginCommandHandler("ReleaseLock", new[] { "storage" }, true)]
        public DtoOperationResult ReleaseLock(string lockUid, ICommandExecutionContext context)
        {
            try
            {
                // Logs the identity being released, so a later error entry for the same lock can
                // be matched to it.
                Logger.Info($"Release lock on current node. [LockUid: {lockUid}]");

                // The lock identity is passed through as given; no null or empty check is made
                // here, so such values reach the controller unchanged.
                _frontController.ReleaseLock(lockUid);

                // A successful release returns an empty completed result with no payload.
                return DtoOperationResult.Complete();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to release lock '{lockUid}' on current node. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata));
            }
        }

        /// <summary>
        /// Put event to event bus.
        /// </summary>
        /// <param name="eventMessage">Event message.</param>
        /// <param name="context">Data execution environment context.</param>
        /// <returns>Completed result or failed.</returns>
        [PluginCommandHandler("PutExternalEvent", new[] { "storage" }, true)]
        public DtoOperationResult PutExternalEvent(DtoEventMessage eventMessage, ICommandExecutionContext context)
        {
            try
            {
                // The log line reads eventMessage inside the try, so a null message raises an
                // exception that is caught below and returned as a failed result.
                Logger.Info($"Put external event. [EventKey: {eventMessage.EventKey}, SourceId: {eventMessage.SourceId}]");

                // Blocks until the asynchronous put finishes, so success is reported only after
                // the controller has accepted the event.
                _frontController.PutExternalEventAsync(eventMessage).GetAwaiter().GetResult();

                return DtoOperationResult.Complete();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to put external event on current node. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata));
            }
        }

        #endregion

        #region VSAManagement VCenter plugin members

        /// <summary>
        /// Get VSA notification about model changes.
        /// </summary>
        /// <param name="changesTaskId">Changes task identity.</param>
        /// <param name="changes">Model changes.</param>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("NotifyApplianceChanges", null, false)]
        public DtoOperationResult NotifyApplianceChanges(string changesTaskId, DtoApplianceChanges changes,
            ICommandExecutionContext context)
        {
            // The wrapper builds the command context, logs under this method's name and converts
            // exceptions into a failed result.
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    // Any value of the controller task is ignored, and an empty completed result
                    // is produced once the notification finishes.
                    _frontController.NotifyApplianceChangesAsync(changesTaskId, changes, cmdContext)
                                    .GetAwaiter().GetResult();

                    return DtoOperationResult.Completed();
                });
        }

        /// <summary>
        /// Try get vSphere UI plugin info with fast operation validation.
        /// </summary>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("TryGetPluginInfoFast", null, false)]
        public DtoOperationResult TryGetPluginInfoFast(ICommandExecutionContext context)
        {
            // The plugin info returned by the controller becomes the payload of a completed
            // result; exceptions are handled by the wrapper.
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    return DtoOperationResult.Completed(
                        _frontController.TryGetPluginInfoFastAsync(cmdContext).GetAwaiter().GetResult());
                });
        }

        /// <summary>
        /// Try get vSphere UI plugin info.
        /// </summary>
        /// <param name="endpoint">Plugin endpoint.</param>
        /// <param name="pars">Operation execution parameters.</param>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("TryGetExternalPluginInfo", null, false)]
        public DtoOperationResult TryGetExternalPluginInfo(string endpoint, DtoAttemptParams pars,
            ICommandExecutionContext context)
        {
            // Endpoint and attempt parameters are forwarded unchanged to the controller, and its
            // reply is wrapped as the payload.
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    return DtoOperationResult.Completed(
                        _frontController.TryGetExternalPluginInfoAsync(endpoint, pars, cmdContext)
                                        .GetAwaiter().GetResult());
                });
        }

        /// <summary>
        /// Try get vSphere UI plugin info.
        /// </summary>
        /// <param name="pars">Operation execution parameters.</param>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("TryGetPluginInfo", null, false)]
        public DtoOperationResult TryGetPluginInfo(DtoAttemptParams pars, ICommandExecutionContext context)
        {
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    return DtoOperationResult.Completed(
                        _frontController.TryGetPluginInfoAsync(pars, cmdContext).GetAwaiter().GetResult());
                });
        }

        /// <summary>
        /// Get vCenter plugin information.
        /// </summary>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("GetPluginInfo", null, false)]
        public DtoOperationResult GetPluginInfo(ICommandExecutionContext context)
        {
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    return DtoOperationResult.Completed(
                        _frontController.GetPluginInfoAsync(cmdContext).GetAwaiter().GetResult());
                });
        }

        /// <summary>
        /// Get default vCenter user.
        /// </summary>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("GetDefaultVCenterUser", new[] { "system" }, false)]
        public DtoOperationResult GetDefaultVCenterUser(ICommandExecutionContext context)
        {
            // Registered under the system category rather than storage; the controller's reply is
            // wrapped as the payload.
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    return DtoOperationResult.Completed(
                        _frontController.GetDefaultVCenterUserAsync(cmdContext).GetAwaiter().GetResult());
                });
        }

        /// <summary>
        /// Change default vCenter user.
        /// </summary>
        /// <param name="user">Default vCenter user data.</param>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("ChangeDefaultVCenterUser", new[] { "system" }, true)]
        public DtoOperationResult ChangeDefaultVCenterUser(DtoVCenterUser user, ICommandExecutionContext context)
        {
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    return DtoOperationResult.Completed(
                        _frontController.ChangeDefaultVCenterUserAsync(user, cmdContext).GetAwaiter().GetResult());
                });
        }

        /// <summary>
        /// Check is VMFS storage associated with disk.
        /// </summary>
        /// <param name="nodeId">Node uid.</param>
        /// <param name="volumeId">Disk storage volume uid.</param>
        /// <param name="session">Plugin user session.</param>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("CheckDiskAssociatedVmfsStorage", new[] { "storage" },
            false)]
        public DtoOperationResult CheckDiskAssociatedVmfsStorage(string nodeId, string volumeId,
            DtoPluginUISession session, ICommandExecutionContext context)
        {
            // Node, volume and session are forwarded as given, and the association check result is
            // returned as the payload.
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    return DtoOperationResult.Completed(
                        _frontController.CheckDiskAssociatedVmfsStorageAsync(nodeId, volumeId, session, cmdContext)
                                        .GetAwaiter().GetResult());
                });
        }

        /// <summary>
        /// Validate is VMFS storage could be created.
        /// </summary>
        /// <param name="par">Datastore create parameters.</param>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("ValidateVmfsStorageCreationConditions", new[] { "storage" },
            false)]
        public DtoOperationResult ValidateVmfsStorageCreationConditions(DtoValidateVMFSStorageNodeParams par,
            ICommandExecutionContext context)
        {
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    return DtoOperationResult.Completed(
                        _frontController.ValidateVmfsStorageCreationConditionsAsync(par, cmdContext)
                                        .GetAwaiter().GetResult());
                });
        }

        /// <summary>
        /// Create datastore.
        /// </summary>
        /// <param name="virtualDiskTaskId">VSphere task identity which created virtual disk.</param>
        /// <param name="datastoreParams">Datastore creation parameters.</param>
        /// <param name="context">Execution context.</param>
        [PluginCommandHandler("CreateDatastore", new[] { "storage" }, true)]
        public DtoOperationResult CreateVmfsDatastore(
            string virtualDiskTaskId, DtoDatastoreCreateParams datastoreParams, ICommandExecutionContext context)
        {
            // Here the controller already returns a DtoOperationResult, which is passed back as is
            // instead of being wrapped in Completed.
            return ProcessVCenterPluginOperation(
                context,
                cmdContext => _frontController.CreateVmfsDatastoreAsync(virtualDiskTaskId, datastoreParams, cmdContext)
                                              .GetAwaiter().GetResult());
        }

        /// <summary>
        /// The command name differs from the method name, so the wrapper's logs show
        /// RescanDatastore while callers send RescanDatastores.
        /// </summary>
        [PluginCommandHandler("RescanDatastores", new[] { "storage" }, false)]
        public DtoOperationResult RescanDatastore(
            DtoPluginUISession pluginSession, DtoPluginTaskContext pluginContext, ICommandExecutionContext context)
        {
            return ProcessVCenterPluginOperation(
                context,
                cmdContext =>
                {
                    // The controller's own DtoOperationResult is returned directly, so its success
                    // flag and payload decide the outcome.
                    return _frontController.RescanDatastoreAsync(pluginSession, pluginContext, cmdContext)
                                           .GetAwaiter().GetResult();
                });
        }

        /// <summary>
        /// Runs a vCenter plugin operation with shared logging and error handling. The compiler
        /// fills methodName with the calling member's name, so logs show, for example,
        /// 'GetPluginInfo' without each handler passing it.
        /// </summary>
        private DtoOperationResult ProcessVCenterPluginOperation(
            ICommandExecutionContext context,
            Func<ICommandContext, DtoOperationResult> operation,
            [CallerMemberName] string methodName = null)
        {
            try
            {
                Logger.DebugMethodStarted(methodName);

                // Built inside the try, so even a null execution context yields a failed result
                // instead of an exception.
                var cmdContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
                var result = operation.Invoke(cmdContext);

                // Reached only on success; a failed operation logs an error but no finished entry.
                Logger.DebugMethodFinished(methodName);
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to perform operation '{methodName}'. (Error:'{ex.Message}')");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");

                // This failed result is created without the return reference argument, unlike the
                // failure results of the handlers above.
                return new DtoOperationResult(false, ex.Message);
            }
        }

        #endregion VSAManagement VCenter plugin members

        #region Private Fields


        /// <summary>
        /// Maps file share operation outcomes to HTTP-style status codes. Several outcomes share
        /// one code: NameConflict, Conflict and AlreadyExist all give 409, BadRequest and
        /// InvalidPath give 400, and Success gives 202. The table is static and shared by all
        /// plugin instances. An outcome not listed has no entry, and reading it with the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<DtoFileShareFinal, int> CommonConversion = new Dictionary<DtoFileShareFinal, int>
        {
            { DtoFileShareFinal.UnsupportedVersion, 500 },
            { DtoFileShareFinal.NotFound, 404 },
            { DtoFileShareFinal.InvalidPassword, 401 },
            { DtoFileShareFinal.BadRequest, 400 },
            { DtoFileShareFinal.NameConflict, 409 },
            { DtoFileShareFinal.InvalidPath, 400 },
            { DtoFileShareFinal.InvalidState, 405 },
            { DtoFileShareFinal.Conflict, 409 },
            { DtoFileShareFinal.InvalidUserName, 401 },
            { DtoFileShareFinal.AlreadyExist, 409 },
            { DtoFileShareFinal.BaseComponentMissing, 405 },
            { DtoFileShareFinal.Success, 202 },
        };

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the component model mapper from the ModelDtoMapper subclasses in this assembly
        /// plus AutoMapper profiles, and stores it in _componentsModelMapper.
        /// </summary>
        private void InitializeMappers()
        {
            // Uses reflection over the executing assembly. GetConstructors lists only public
            // instance constructors, so mapper types without one are left out and never bound.
            var modelMappersTypes = TypesHelper
                                    .GetTypesWithBase<ModelDtoMapper>(System.Reflection.Assembly.GetExecutingAssembly())
                                    .Where(mapperType => mapperType.GetConstructors().FirstOrDefault() != null);
            // Explicit model mappers are bound first, then the AutoMapper configuration built from
            // the three profiles below.
            _componentsModelMapper = new ComponentsModelMapper()
                                    .BindAllModelMappers(modelMappersTypes)
                                    .BindAutoMappers(new MapperConfiguration(cfg =>
                                    {
                                        cfg.AddProfile(new PluginAutoMapperProfile());
                                        cfg.AddProfile(new RemoteApplianceMappingProfile());
                                        cfg.AddProfile(new VSA.PoolProfiles.PoolConfigurationMapperProfile());
                                        // With this setting, AutoMapper maps a null source
                                        // collection to null instead of an empty collection.
                                        cfg.AllowNullCollections = true;
                                    }));
        }

        /// <summary>
        /// Chooses the return reference flag for results: the metadata's ReturnReference when
        /// metadata exists, otherwise _defaultReturnReferenceValue.
        /// </summary>
        private bool GetReturnReferenceValue(ICommandMetadata commandMetadata)
        {
            if (commandMetadata == null)
                return _defaultReturnReferenceValue;

            return commandMetadata.ReturnReference;
        }

        /// <summary>
        /// Copies the cancel token, progress reporter and metadata into a new CommandContext. A
        /// null context throws here, and callers invoke this outside their catch blocks, so that
        /// exception reaches their caller.
        /// </summary>
        private ICommandContext GetCommandContext(ICommandExecutionContext context)
        {
            return new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        }

        #endregion
    }
}
