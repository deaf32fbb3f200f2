/*
 * Exposes storage-cluster operations as plugin command handlers on the partial VSAManagerPlugin
 * class: joining appliances, reading and updating storage nodes, and creating, partnering,
 * synchronizing and removing virtual volumes and HA devices. The handlers share one shape. Most
 * build an ICommandContext from the incoming execution context and map the plugin DTO to the
 * storage-management DTO with _componentsModelMapper. They then call the matching _frontController
 * method, blocking on asynchronous ones with GetAwaiter().GetResult(). Results are mapped back and
 * wrapped with DtoOperationResult.Complete or Completed; the volume-creation handlers instead
 * return the controller's DtoOperationResult unchanged. Exceptions raised inside each try block
 * are logged with message and stack trace and returned as a failed DtoOperationResult carrying the
 * reference value read from the command metadata, so the caller receives a result object rather
 * than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccountProvidersManagement;
using AutoMapper;
using Microsoft.Extensions.Configuration;
using PluginPersist.Entities;
using RemoteNodeClient;
using LanroLia.Common.Command;
using LanroLia.Common.Configuration;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.DTO;
using LanroLia.Common.Log.Extenssions;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Storage.Management;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    public partial class VSAManagerPlugin : LanroLia.Common.ComponentModel.Plugin.PlatformPlugin, IVSAManager
    {
        #region Public methods

        /// <summary>
        ///     Get the join settings
        /// </summary>
        /// <param name="context">The command execution context.</param>
        /// <returns>Local appliance attributes.</returns>
        [PluginCommandHandler("GetJoinSettings", new string[] { "storage" }, initManager: true)]
        public DtoOperationResult GetJoinSettings(ICommandExecutionContext context)
        {
            // Any exception from the controller call or from mapping its result is caught below
            // and reported as a failed result instead of leaving the handler.
            try
            {
                Logger.DebugMethodStarted("GetJoinSettings");
                var _ = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
                // This controller call is synchronous and takes no arguments, so the handler needs
                // no input mapping.
                var result = _frontController.GetJoinSettings();

                // The storage-management settings object is mapped to the plugin-facing
                // DtoJoinSettings before being wrapped in a completed result.
                var res = DtoOperationResult.Complete(_componentsModelMapper.Map<DtoJoinSettings>(result));
                Logger.DebugMethodFinished("GetJoinSettings");
                return res;
            }
            catch (Exception ex)
            {
                Logger.Error($"Unable to get join settings. Details: '{ex.Message}'.");
                Logger.Debug($"Stack Trace: {ex.StackTrace}");
                // The failure result uses the raw exception message as its text and the reference
                // value that GetReturnReferenceValue extracts from the command metadata.
                return new DtoOperationResult(resIsOK: false, resTxt: ex.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///     Get join partner token
        /// </summary>
        /// <param name="partnerData">The partner info.</param>
        /// <param name="context">The command execution context</param>
        /// <returns>The join partner token.</returns>
        [PluginCommandHandlerAttribute("GetJoinPartnerToken", new string[] { "storage" }, initManager: true)]
        public DtoOperationResult GetJoinPartnerToken(DtoGetJoinPartnerToken partnerData, ICommandExecutionContext context)
        {
            try
            {
                Logger.DebugMethodStarted("GetJoinPartnerToken");

                // The plugin DTO is mapped to the storage-management DtoGetJoinPartnerToken first.
                // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it
                // in an AggregateException, so the catch below logs the real error message.
                var result = _frontController.GetJoinPartnerTokenAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoGetJoinPartnerToken>(partnerData)).GetAwaiter().GetResult();

                // The token returned by the controller is mapped to the plugin-facing
                // DtoJoinPartnerToken before being returned.
                var res = DtoOperationResult.Complete(_componentsModelMapper.Map<DtoJoinPartnerToken>(result));
                Logger.DebugMethodFinished("GetJoinPartnerToken");
                return res;
            }
            catch (Exception exc)
            {
                // Unlike most handlers here, the reply text is the localized security-token error
                // with the exception message substituted into it, and exactly that text is also
                // logged.
                string msg = string.Format(Error.ERR_MSG_UNABLE_TO_RETRIVE_SECURITY_TOKEN, exc.Message);
                Logger.Error(msg);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");

                return new DtoOperationResult(resIsOK: false, resTxt: msg, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Request to join the appliance to the cluster.
        /// </summary>
        /// <param name="nodeId">Client node id</param>
        /// <param name="applianceWhantsToJoin">Attributes of the appliance that is requested to add in cluster</param>
        /// <param name="context">Command execution context</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("JoinRequest", new string[] { "storage" }, initManager: true)]
        public DtoOperationResult JoinApplianceRequest(string nodeId, DtoAddAppliance applianceWhantsToJoin, ICommandExecutionContext context)
        {
            // The context is built before the try block, so an exception raised while building it
            // is not converted into a failed result and leaves the handler.
            ICommandContext ctx = GetCommandContext(context);
            try
            {
                // This log line dereferences applianceWhantsToJoin, so a null argument throws a
                // NullReferenceException here, which the catch turns into a failed result.
                Logger.Debug("JoinApplianceRequest started [nodeId: '{0}', Ip: '{1}', UserName: '{2}']", applianceWhantsToJoin.Uid, applianceWhantsToJoin.Ip, applianceWhantsToJoin.Username);

                // nodeId goes to the controller unchanged; only the appliance description is
                // mapped to the storage-management DtoAddAppliance.
                var res = _frontController.JoinApplianceRequestAsync(nodeId, _componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoAddAppliance>(applianceWhantsToJoin), ctx).GetAwaiter().GetResult();

                Logger.DebugMethodFinished("JoinApplianceRequest");

                // The AddAppliance event entry is written only after the join call returns without
                // throwing. It records the joining appliance's IP and this machine's name, so a
                // failed join leaves no such entry.
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.AddAppliance, ctx.Metadata, ELogEventSeverity.Information, string.Format(LocalizationResources.Info.ADD_APPLIANCE, applianceWhantsToJoin.Ip, Environment.MachineName));

                // The controller's appliance result is mapped back to the plugin-facing
                // DtoAddAppliance and returned as the completed payload.
                return DtoOperationResult.Complete(_componentsModelMapper.Map<DtoAddAppliance>(res));

            }
            catch (Exception exc)
            {
                // The null-conditional is needed because a null appliance argument reaches this
                // catch; ERR_MSG_FAILED_TO_JOIN receives the IP, or an empty string, followed by
                // the exception message.
                string msg = string.Format(LocalizationResources.Error.ERR_MSG_FAILED_TO_JOIN, applianceWhantsToJoin?.Ip ?? string.Empty, exc.Message);
                Logger.Error(msg);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: msg, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        /// Passes nodeId and the mapped credentials to the controller's compatibility check and
        /// returns its answer mapped to DtoApplianceCompability; unlike its neighbours this handler
        /// writes no start or finish debug lines.
        /// </summary>
        [PluginCommandHandlerAttribute("CheckCompatibilty", new string[] { "storage" }, initManager: true)]
        public DtoOperationResult CheckCompatibilty(string nodeId, DtoApplianceCredentials credentials, ICommandExecutionContext context)
        {
            // Built outside the try, like the other handlers that call GetCommandContext, so
            // errors here are not reported as a failed result.
            ICommandContext ctx = GetCommandContext(context);
            try
            {
                var compatibilty = _frontController.CheckCompatibiltyAsync(nodeId, _componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoApplianceCredentials>(credentials), ctx).GetAwaiter().GetResult();

                return DtoOperationResult.Complete(_componentsModelMapper.Map<DtoApplianceCompability>(compatibilty));
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");

                // The exception message becomes the reply text unchanged.
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Get storage node according with request
        /// </summary>
        /// <param name="nodeId">LanroLia uid for storage node wants to create</param>
        /// <param name="includeNetworkAdapters">Indicate include network adapters in response or not</param>
        /// <param name="includeSshInfo">Indicate include ssh info in response response or not</param>
        /// <param name="includeHardwareInfo">Indicate include hardware info inresponse or not</param>
        /// <param name="context">Command execution context</param>
        [PluginCommandHandlerAttribute("GetStorageNodes", new string[] { "storage" }, false)]
        public DtoOperationResult GetStorageNode(string nodeId, bool includeNetworkAdapters, bool includeSshInfo, bool includeHardwareInfo, ICommandExecutionContext context)
        {
            // The attribute registers this handler under GetStorageNodes, not under the method
            // name, and passes false where most handlers here pass true.
            ICommandContext ctx = GetCommandContext(context);
            // resp is declared outside the try so the mapping step after it can read the array;
            // only the controller call itself is protected.
            LanroLia.Storage.Management.DTO.DtoStorageNode[] resp;

            try
            {
                // The three include flags are forwarded unchanged, and the call is blocked on like
                // the asynchronous calls even though its name has no Async suffix.
                resp = _frontController.GetStorageNodes(nodeId, includeNetworkAdapters, includeSshInfo, includeHardwareInfo, ctx).GetAwaiter().GetResult();
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                // Here the reply text is the fixed string "Unknown error." rather than the
                // exception message, which appears only in the log.
                return new DtoOperationResult(resIsOK: false, resTxt: "Unknown error.", refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }

            // Mapping runs outside the try, so a mapping failure or a null array from the
            // controller throws out of the handler instead of producing a failed result. Each
            // element is mapped into a DtoList, so an empty array gives an empty list, and the
            // reference value is attached explicitly to this successful result.
            return DtoOperationResult.Completed(new DtoList<DtoStorageNode>(resp.Select(x => _componentsModelMapper.Map<DtoStorageNode>(x)).ToList()), GetReturnReferenceValue(context.Metadata));
        }

        /// <summary>
        ///   Update node data.
        /// </summary>
        /// <param name="updateDataConfig">Attributes that need to be updated</param>
        /// <param name="context">Command execution context</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("UpdateStorageData", new string[] { "storage" }, true)]
        public DtoOperationResult UpdateStorageData(DtoUpdateDataConfig updateDataConfig, ICommandExecutionContext context)
        {            
            // Built before the try, so a failure here is not converted into a failed result.
            ICommandContext ctx = GetCommandContext(context);

            try
            {
                // updateDataConfig is dereferenced for this log line, so a null argument throws
                // here and is reported through the catch as a failed result.
                Logger.DebugMethodStarted("[NodeId: " + updateDataConfig.NodeId + "]");
                // The controller's completion carries no data that the handler uses; reaching the
                // next line is what counts as success.
                _frontController.UpdateStorageDataAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.DTO.UpdateDataConfig>(updateDataConfig), ctx).GetAwaiter().GetResult();
                
                Logger.DebugMethodFinished("UpdateStorageData");
                // The successful result is created without a payload.
                return DtoOperationResult.Completed();
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }                        
        }

        /// <summary>
        /// Get local node reboot state.
        /// </summary>
        /// <param name="context">Command execution context</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("GetLocalNodeNeedRebootState", null, false)]
        public DtoOperationResult GetLocalNodeNeedRebootState(ICommandExecutionContext context)
        {
            // No command context is built because the controller call takes no arguments and is
            // synchronous.
            try
            {
                // The boolean from the controller is placed in NeedReboot of a new
                // DtoStorageNodeState, and the reference value from the metadata is attached to
                // the completed result.
                return DtoOperationResult.Completed(new DtoStorageNodeState() { NeedReboot = _frontController.GetLocalNodeNeedRebootState() }, GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception exc)
            {
                // The error is logged with the handler name prefixed, while the reply keeps only
                // the exception message.
                Logger.Error("Error in GetLocalNodeNeedRebootState: " + exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Create virtual volume on node
        /// </summary>
        /// <param name="nodeId">LanroLia uid for storage node wants to create vvolume</param>
        /// <param name="dtoVirtualVolumeCreateParams">Attributes required for virtual volume creation</param>
        /// <param name="context">Command execution context</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("CreateVirtualVolume", new string[] { "storage" }, true)]
        public DtoOperationResult CreateVirtualVolume(string nodeId, DtoVirtualVolumeCreateParams dtoVirtualVolumeCreateParams, ICommandExecutionContext context)
        {
            // This and the following volume handlers construct a CommandContext directly from the
            // cancel token, progress reporter and metadata instead of calling GetCommandContext;
            // construction still sits outside the try.
            ICommandContext ctx = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                // Logged at Info level, unlike the Debug start lines of the join and
                // synchronization handlers.
                Logger.Info("Create Virtual Volume");                
                // The controller already produces a DtoOperationResult, so it is returned as-is;
                // only the creation parameters are mapped, to HAVirtualDiskCreationParams. A
                // failed result that the controller returns normally is passed through unlogged;
                // only thrown exceptions reach the catch.
                return _frontController.CreateVirtualVolumeAsync(nodeId, _componentsModelMapper.Map<LanroLia.Storage.Management.Storage.VirtualVolume.HAVirtualDiskCreationParams>(dtoVirtualVolumeCreateParams), ctx).GetAwaiter().GetResult();
            }
            catch (Exception exc)
            {                
                // The target node id is included in the log so the failing node can be identified.
                Logger.Error($"Failed to create Virtual Volume [NodeId:'{nodeId}']. (Error:'{exc.Message}')");
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Create NVMf virtual volume on node.
        /// </summary>
        /// <param name="creationParams">Attributes required for nvmf virtual volume creation.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("CreateNvmfVirtualVolume", new string[] { "storage" }, true)]
        public DtoOperationResult CreateNvmfVirtualVolume(DtoNvmfVirtualVolumeCreationParams creationParams, ICommandExecutionContext context)
        {
            // Same direct CommandContext construction as CreateVirtualVolume.
            ICommandContext ctx = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info("Create Nvmf Virtual Volume");
                // No separate node id argument is passed: the controller receives only the mapped
                // NvmfVirtualVolumeCreationParams and the context, and its result is returned
                // unchanged.
                return _frontController.CreateNvmfVirtualVolumeAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.Storage.VirtualVolume.NvmfVirtualVolumeCreationParams>(creationParams), ctx).GetAwaiter().GetResult();
            }
            catch (Exception exc)
            {
                // Only the exception message is logged; the input parameters are not.
                Logger.Error("Failed to create Nvmf Virtual Volume. (Error:'" + exc.Message + "')");
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Create HA NVMf virtual volume on node.
        /// </summary>
        /// <param name="creationParams">Attributes required for nvmf virtual volume creation.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("CreateHaNvmfVirtualVolume", new string[] { "storage" }, true)]
        public DtoOperationResult CreateHaNvmfVirtualVolume(DtoHaNvmfVirtualVolumeCreationParams creationParams, ICommandExecutionContext context)
        {
            // Same direct CommandContext construction as the other volume handlers.
            ICommandContext ctx = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info("Create HA NVMF Virtual Volume");
                // Same pass-through shape as CreateNvmfVirtualVolume, with
                // HaNvmfVirtualVolumeCreationParams as the mapped parameter type.
                return _frontController.CreateHaNvmfVirtualVolumeAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.Storage.VirtualVolume.HaNvmfVirtualVolumeCreationParams>(creationParams), ctx).GetAwaiter().GetResult();
            }
            catch (Exception exc)
            {
                // The reply text is the raw exception message.
                Logger.Error("Failed to create Nvmf Virtual Volume. (Error:'" + exc.Message + "')");
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Creates virtual disk associated with second HA NVMF device.
        /// </summary>
        /// <param name="creationParams">Attributes required for nvmf virtual volume creation.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("CreateHaNvmfPartner", new string[] { "storage" }, true)]
        public DtoOperationResult CreateNvmfHaPartnerDevice(DtoNvmfHaDeviceCreationParams creationParams, ICommandExecutionContext context)
        {
            // Same direct CommandContext construction as the other volume handlers.
            ICommandContext ctx = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info("Create HA NVMF second device");

                // The CreateVirtualVolume event entry is written before the controller call, so it
                // is recorded even when creating the partner device then throws or returns a
                // failed result. It uses context.Metadata, the same metadata the CommandContext
                // above was built from.
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.CreateVirtualVolume, context.Metadata, ELogEventSeverity.Information,
                    LocalizationResources.Info.CREATE_VIRTUAL_DISK);

                // The mapped NvmfHaDeviceCreationParams go to the controller, and its
                // DtoOperationResult is returned unchanged.
                return _frontController.CreateNvmfHaPartnerDeviceAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.Storage.VirtualVolume.NvmfHaDeviceCreationParams>(creationParams), ctx).GetAwaiter().GetResult();
            }
            catch (Exception exc)
            {
                Logger.Error("Failed to create Nvmf Virtual Volume. (Error:'" + exc.Message + "')");
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        /// Removes a nvmf ha partner device from the cluster.
        /// </summary>
        /// <param name="deletionParams">Parameters of the partner for deletion.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("RemoveHaNvmfPartner", new string[] { "storage" }, true)]
        public DtoOperationResult RemoveNvmfHaPartnerDevice(DtoNvmfHaPartnerDeletionParams deletionParams, ICommandExecutionContext context)
        {
            // Same direct CommandContext construction as the other volume handlers.
            ICommandContext ctx = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info("Remove HA NVMF partner device");
                // The deletion parameters are mapped to NvmfHaPartnerDeletionParams, and the
                // controller's result is passed back without inspection.
                return _frontController.RemoveNvmfHaPartnerDeviceAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.Storage.VirtualVolume.NvmfHaPartnerDeletionParams>(deletionParams), ctx).GetAwaiter().GetResult();
            }
            catch (Exception exc)
            {
                // The reply text is the raw exception message.
                Logger.Error("Failed to create Nvmf Virtual Volume. (Error:'" + exc.Message + "')");
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        /// Configures a heartbeat policy for a partner of HA NVMF device.
        /// </summary>
        /// <param name="heartbeatParams">Parameters of setting a heartbeat policy.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("SetNvmfHaHeartbeatPolicy", new string[] { "storage" }, true)]
        public DtoOperationResult SetNvmfHaHeartbeatPolicy(DtoNvmfHaSetHeartbeatPolicyParams heartbeatParams, ICommandExecutionContext context)
        {
            // Same direct CommandContext construction as the other volume handlers.
            ICommandContext ctx = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
            try
            {
                // heartbeatParams is dereferenced in this log message, so a null argument ends in
                // the catch with a NullReferenceException message as the reply text.
                Logger.Info("Set HA heartbeat policy. [HaDeviceName: " + heartbeatParams.HaDeviceName + "]");
                // The mapped heartbeat policy parameters go to the controller, and its
                // DtoOperationResult is returned unchanged.
                return _frontController.SetNvmfHaHeartbeatPolicyAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.Storage.VirtualVolume.NvmfHaSetHeartbeatPolicyParams>(heartbeatParams), ctx).GetAwaiter().GetResult();
            }
            catch (Exception exc)
            {
                Logger.Error("Failed to set HA heartbeat policy. (Error:'" + exc.Message + "')");
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Attach a NVMe-oF resource to a LUN as a partner to its LUN device.
        /// </summary>
        /// <param name="addPartnerParams">Attributes of the attaching appliance partner.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>.
        [PluginCommandHandlerAttribute("AddPartnerToHaNvmfVirtualDisk", new string[] { "storage" }, true)]
        public DtoOperationResult AddPartnerToHaNvmfParams(DtoAddNvmfPartnerParams addPartnerParams, ICommandExecutionContext context)
        {
            // Same direct CommandContext construction as the other volume handlers.
            ICommandContext ctx = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info("Add HA NVMF partner device to LUN");
                // The input is mapped to DtoAddNvmfPartnerParams, the same type the handler
                // received, before the call. The controller's outcome is not inspected, so
                // returning from the call without an exception counts as success.
                _frontController.AddPartnerToHaNvmfVirtualDisk(_componentsModelMapper.Map<DtoAddNvmfPartnerParams>(addPartnerParams), ctx).GetAwaiter().GetResult();
                // The successful result is created without a payload.
                return DtoOperationResult.Complete();
            }
            catch (Exception exc)
            {
                Logger.Error("Failed to add NVMF partner to LUN. (Error:'" + exc.Message + "')");
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }

        }

        /// <summary>
        ///   Create HA image and add ha partner.
        /// </summary>
        /// <param name="addParams">Attributes required for add ha partner on local and remote nodes.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("AddHaPartner", new string[] { "storage" }, true)]
        public DtoOperationResult AddHaPartner(DtoAddHaPartnerParams addParams, ICommandExecutionContext context)
        {
            // Built outside the try, so a failure here propagates instead of becoming a failed
            // result.
            ICommandContext ctx = GetCommandContext(context);
            try
            {
                // This log line reads addParams.Nodes.Length, so a null addParams or a null Nodes
                // array throws here and ends as a failed result before the controller is called.
                Logger.DebugMethodStarted($"Add HA partner. " +
                                          $"[nodeId: {addParams.NodeId}, " +
                                          $"diskId: {addParams.DiskId}, " +
                                          $"synchronizationJournalType: {addParams.SynchronizationJournalType}, " +
                                          $"failoverStrategy: {addParams.FailoverStrategy}, " +
                                          $"nodes: {addParams.Nodes.Length}]");

                // Unlike the other handlers, addParams is handed to the controller without being
                // mapped to a storage-management type first.
                var result = _frontController.AddHaPartnerAsync(addParams, ctx).GetAwaiter().GetResult();

                // The controller's result is mapped to DtoAddPartnerResultInfo, which becomes the
                // payload of the completed result.
                var res = _componentsModelMapper.Map<DtoAddPartnerResultInfo>(result);

                Logger.DebugMethodFinished("AddHaPartner");

                // Completed is called with the mapped info and false as its second argument; no
                // reference value is attached on this success path.
                return DtoOperationResult.Completed(res, false);
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Instructs the appliance that initiates the command to try to be the disk for which it is asked as an ha partner.
        /// </summary>
        /// <param name="syncParams">Attributes required for mark as synchronization.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("MarkAsSynchronization", new string[] { "storage" }, true)]
        public DtoOperationResult MarkAsSynchronization(DtoHaSynchronizationParams syncParams, ICommandExecutionContext context)
        {
            // Built outside the try, so a failure here propagates instead of becoming a failed
            // result.
            ICommandContext ctx = GetCommandContext(context);
            try
            {
                // syncParams is dereferenced for the log line, so a null argument is reported as a
                // failed result through the catch.
                Logger.DebugMethodStarted($"Start mark as synchronization. " +
                                          $"[nodeId: {syncParams.NodeId}, diskId: {syncParams.DiskId}]");

                // The call is blocked on until marking finishes; no data from it is returned to
                // the caller.
                _frontController.MarkAsSynchronizeAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoHaSynchronizationParams>(syncParams), ctx).GetAwaiter().GetResult();

                Logger.DebugMethodFinished("MarkAsSynchronization");

                return DtoOperationResult.Complete();
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Start HA synchronization between HA images.
        /// </summary>
        /// <param name="syncParams">Attributes required for mark as synchronization.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("HaSynchronization", new string[] { "storage" }, true)]
        public DtoOperationResult HaSynchronization(DtoHaSynchronizationParams syncParams, ICommandExecutionContext context)
        {
            // Built outside the try, so a failure here propagates instead of becoming a failed
            // result.
            ICommandContext ctx = GetCommandContext(context);
            try
            {
                Logger.DebugMethodStarted($"Start ha synchronization. " +
                                          $"[nodeId: {syncParams.NodeId}, diskId: {syncParams.DiskId}]");

                // Unlike MarkAsSynchronization, this call is not followed by
                // GetAwaiter().GetResult(). The handler reports completion as soon as the call
                // returns, and the catch sees only exceptions thrown before it returns.
                _frontController.HaSynchronization(_componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoHaSynchronizationParams>(syncParams), ctx);

                Logger.DebugMethodFinished("HaSynchronization");

                return DtoOperationResult.Complete();
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Edit ha synchronization priority.
        /// </summary>
        /// <param name="editParams">Attributes required for edit ha synchronization priority.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("EditHaSynchronizationPriority", new string[] { "storage" }, true)]
        public DtoOperationResult EditHaSynchronizationPriority(DtoEditHaSyncPriority editParams, ICommandExecutionContext context)
        {
            // Built outside the try, so a failure here propagates instead of becoming a failed
            // result.
            ICommandContext ctx = GetCommandContext(context);
            try
            {
                // The logger is read into a local only for the start message; the finish and error
                // lines use the Logger property directly.
                var logger = Logger;
                // editParams is dereferenced here, so a null argument throws before the controller
                // is called and is reported as a failed result.
                logger.DebugMethodStarted($"Edit HA synchronization mode. " +
                           $"[nodeId: {editParams.NodeId}, sync mode: {editParams.SyncPriority.ToString()}]");

                // The mapped storage-management DtoEditHaSyncPriority is passed with the context,
                // and the call is blocked on until it completes.
                _frontController.EditHaSynchronizationPriorityAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoEditHaSyncPriority>(editParams), ctx).GetAwaiter().GetResult();

                Logger.DebugMethodFinished("EditHaSynchronizationPriority");

                // Complete is given null explicitly, so the successful result carries no payload
                // object.
                return DtoOperationResult.Complete(null);
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Edit image maintenance mode.
        /// </summary>
        /// <param name="editParams">Attributes required for edit maintance mode.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("EditMaintenanceMode", new string[] { "storage" }, true)]
        public DtoOperationResult EditMaintenanceMode(DtoEditMaintenanceMode editParams, ICommandExecutionContext context)
        {
            // Built outside the try, so a failure here propagates instead of becoming a failed
            // result.
            ICommandContext ctx = GetCommandContext(context);
            try
            {
                // DiskId and State are logged before the call, which also dereferences editParams;
                // a null argument is therefore reported as a failed result.
                Logger.DebugMethodStarted($"Edit HA maintenance mode. " +
                                          $"[diskId: {editParams.DiskId}, state: {editParams.State}]");

                // The call is blocked on, so the handler returns only after the controller has
                // finished changing the maintenance mode or has thrown.
                _frontController.EditMaintenanceModeAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoEditMaintenanceMode>(editParams), ctx).GetAwaiter().GetResult();

                Logger.DebugMethodFinished("EditMaintenanceMode");

                // Complete is given null explicitly, so the successful result carries no payload
                // object.
                return DtoOperationResult.Complete(null);
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        /// <summary>
        ///   Removes HA device with the given deviceId
        /// </summary>
        /// <param name="removeOrphanedDevice">Attributes required for remove HA device.</param>
        /// <param name="context">Command execution context.</param>
        /// <returns>Command execution result</returns>
        [PluginCommandHandlerAttribute("RemoveOrphanedDevice", new string[] { "storage" }, true)]
        public DtoOperationResult RemoveOrphanedDevice(DtoRemoveOrphanedDevice removeOrphanedDevice, ICommandExecutionContext context)
        {
            // Built outside the try, so a failure here propagates instead of becoming a failed
            // result.
            ICommandContext ctx = GetCommandContext(context);
            try
            {
                // Because the device id is logged both before and after the controller call, a
                // start line without a matching completion line marks a removal that threw.
                Logger.DebugMethodStarted($"Remove orphaned device. [DeviceId: {removeOrphanedDevice.DeviceId}]");

                // The mapped storage-management DtoRemoveOrphanedDevice is passed with the
                // context, and the call is blocked on until removal completes.
                _frontController.RemoveOrphanedDeviceAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoRemoveOrphanedDevice>(removeOrphanedDevice), ctx).GetAwaiter().GetResult();

                Logger.DebugMethodFinished($"Remove orphaned device completed. [DeviceId: {removeOrphanedDevice.DeviceId}]");

                // Complete is given null explicitly, so the successful result carries no payload
                // object.
                return DtoOperationResult.Complete(null);
            }
            catch (Exception exc)
            {
                Logger.Error(exc.Message);
                Logger.Debug($"Stack Trace: {exc.StackTrace}");
                // As in every handler here, the failure carries the exception message and the
                // reference value from the original command metadata.
                return new DtoOperationResult(resIsOK: false, resTxt: exc.Message, refValue: GetReturnReferenceValue(context.Metadata), outputInLogs: true);
            }
        }

        #endregion
    }
}
