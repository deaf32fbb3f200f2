/*
 * Exposes the VSA storage and system management features as platform commands, each handled by a
 * method marked with PluginCommandHandler. On initialization the plugin reads those same
 * attributes by reflection to register access rules, sets up the shared model mapper and the VSA
 * management library, and then creates the wizard and log services. At run time each handler wraps
 * the execution context into a command context and maps the incoming DTO to a storage-layer type
 * through the static mapper. It then blocks on the front controller's task and turns any exception
 * into a failed DtoOperationResult instead of letting it escape.
 */
using NLog;
using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.DTO;
using LanroLia.Common.Log.Extenssions;
using LanroLia.Common.Services;
using LanroLia.Core.Common.Authorization.DTO;
using LanroLia.Platform.Plugin.VSA;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Version;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.LogsManagement;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Wizard;
using LanroLia.PlatformPlugins.VSAManagement.Controllers;
using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Storage.Management;
using DtoWipeDisksParams = LanroLia.Storage.Management.DTO.DtoWipeDisksParams;
using LanroLia.Utils;
using System.Linq;
using MiveRel.Service.Client.Common;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO.Events;
using LanroLia.Storage.Management.Exceptions;
using LanroLia.Platform.Plugin.VSAManagement.VSA;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using System.Collections.Concurrent;
using System.Reflection;
using LanroLia.NetworkManager;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Common.Storage;
using LanroLia.Common.Data.Model;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Common.Configuration;
using DtoCommandResourceDescription = LanroLia.Core.Common.Authorization.DTO.DtoCommandResourceDescription;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using FileInfo = System.IO.FileInfo;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    using System;
    using System.Collections.Generic;

    public partial class VSAManagerPlugin : PlatformPlugin, IVSAManager
    {
        /// <summary>
        /// Serves both as the component identifier passed to the base class and as the resource
        /// owner id on every access rule this plugin registers.
        /// </summary>
        public const string PluginUid = "A1C21C60-1D40-4482-BB6D-6C3F9E831AC1";

        public const string PluginName = "VSAPlugin";

        public const string PluginDescription = "VSA core plug-in for LanroLia platform";
        /// <summary>
        /// Caches whichever command handler provider was picked on the first request: either the
        /// stub or the base provider.
        /// </summary>
        private object _currentCommandsHandler;
        private bool _defaultReturnReferenceValue;
        /// <summary>
        /// The field initializer runs during construction, before OnInitialize, so the controller
        /// reference is read from the library singleton before that library's Initialize is called.
        /// </summary>
        private IVSAFrontController _frontController = VSAManagementLibrary.Instance.Controller;
        private InternalLogService _logService;
        private IPlatform _platform;
        private bool _isDisposed;
        /// <summary>
        /// Static, so one mapper is shared by every instance of the plugin and by other code in the
        /// assembly. It holds null until something assigns it, and nearly every handler below calls
        /// Map on it, so handlers depend on initialization having completed.
        /// </summary>
        internal static ComponentsModelMapper _componentsModelMapper;


        private IWizardService _wizardService { get; set; }

        public VSAManagerPlugin()
            : base(new ComponentInfo(PluginUid, PluginName, PluginDescription))
        {
            Logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Sets the disposed flag on the first call only. Later calls find the flag already set and
        /// do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
            }
        }

        protected override bool OnInitialize(IPlatform platform)
        {
            Logger.Info("Initialize plugin");

            // A null platform throws here, before any access rules, mappers or services are
            // touched.
            if (platform == null)
                throw new Exception("IPlatform service is null.");

            // The order matters. Access rules are registered first. The mapper setup runs next,
            // because the library is handed whatever _componentsModelMapper holds at that moment.
            // The wizard and log services are built only after the library has been initialized.
            InitializeAcceessPermissions(platform);
            InitializeMappers();
            VSAManagementLibrary.Instance.Initialize(platform, _componentsModelMapper);

            Logger.Info("Plugin successfully initialized");
            _platform = platform;
            // The wizard service is built from the platform's persistence service and the same
            // front controller that the command handlers use.
            _wizardService = WizardService.CreateInstance(_platform.Services.GetService<IPersistService>(), _frontController);
            _logService = new LogServiceFactory(_platform).Create();

            return true;
        }

        /// <summary>
        /// Builds one access rule for each instance method, public or not, that carries a
        /// PluginCommandHandler attribute. Methods in every part of this partial class are
        /// included, because reflection sees the whole type. For example, CreatePools becomes a
        /// rule with owner PluginUid, CommandName "CreatePools", and the attribute's ResourceNames
        /// and ResourceChangeMode. Methods without the attribute yield null and are filtered out.
        /// </summary>
        private void InitializeAcceessPermissions(IPlatform platform)
        {
            var commandAccessRules = typeof(VSAManagerPlugin)
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod)
                .Select(p => p.GetCustomAttribute<PluginCommandHandlerAttribute>())
                .Where(p => p != null)
                .Select(p => new DtoCommandResourceDescription
                {
                    RecourceOwnerId = PluginUid,
                    CommandName = p.CommandName,
                    ResourceNames = p.ResourceNames,
                    RequestModifyMode = p.ResourceChangeMode
                });

            var authService = platform.Services.GetService<IPermissionAuthorizationService>();
            // The query is lazy, so the reflection actually runs here. Each rule is added to the
            // permission authorization service one at a time.
            foreach (var commandAccessRule in commandAccessRules)
            {
                authService.AddAccessRule(commandAccessRule);
            }
        }

        protected override object GetCommandHandlersProvider()
        {
            // The provider is chosen only once. A later change to the "stub" parameter has no
            // effect after the first call.
            if (_currentCommandsHandler == null)
            {
                var parameter = Platform.Parameters;
                // When the platform parameters contain "stub", commands are served by
                // StubVSAManagerPlugin instead of this class. Missing parameters fall through to
                // the base provider.
                if (parameter != null && parameter.Exists("stub"))
                {
                    _currentCommandsHandler = new StubVSAManagerPlugin();
                }

                if (_currentCommandsHandler == null)
                {
                    _currentCommandsHandler = base.GetCommandHandlersProvider();
                }
            }

            return _currentCommandsHandler;
        }

        /// <summary>
        /// Command names are those of the annotated handler methods, the same ones the access
        /// rules are built from.
        /// </summary>
        public override IEnumerable<string> GetSupportedCommandNames()
        {
            // Returns a lazy sequence, so each enumeration runs the reflection again. Methods with
            // no attribute give a null name through the ?. operator and are dropped.
            return typeof(VSAManagerPlugin)
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod)
                .Select(p => p.GetCustomAttribute<PluginCommandHandlerAttribute>()?.CommandName)
                .Where(p => p != null);
        }


        /// <summary>
        /// Forwards the version notification with the request metadata. On success it completes
        /// with no payload; on failure it uses DtoOperationResult.Failed rather than the explicit
        /// constructor the other handlers use.
        /// </summary>
        [PluginCommandHandler(nameof(NotificationVersion))]
        public DtoOperationResult NotificationVersion(DtoVersionData data, ICommandExecutionContext context)
        {
            try
            {
                _frontController.NotificationVersion(data, context.Metadata);
                // The reference flag passed to the result is derived from the request metadata by
                // GetReturnReferenceValue.
                return DtoOperationResult.Completed((DtoBase)null, GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Debug("Stack Trace: " + ex.StackTrace);
                return DtoOperationResult.Failed(ex);
            }
        }

        /// <summary>
        /// Requires the "console" resource. The widget query is passed through unmapped.
        /// </summary>
        [PluginCommandHandler(nameof(GetWidgets), "console")]
        public DtoOperationResult GetWidgets(DtoWidgetQuery query, ICommandExecutionContext context)
        {
            try
            {
                // Blocks on the controller task with GetAwaiter().GetResult(). Any exception the
                // task throws is rethrown directly rather than wrapped, so the catch below sees
                // the original exception. A null result reaches DtoList as null through
                // ?.ToList().
                return DtoOperationResult.Completed(
                    new DtoList<DtoWidget>(_frontController.GetWidgets(query).GetAwaiter().GetResult()?.ToList()),
                    GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                // Even on failure the caller gets an empty widget list together with the error
                // message, not a missing payload.
                return new DtoOperationResult(false, ex.Message, new DtoList<DtoWidget>(new List<DtoWidget>(0)),
                    GetReturnReferenceValue(context.Metadata), true);
            }
        }

        /// <summary>
        /// Requires the "systemServices" resource. The serviceId is passed straight to the
        /// controller.
        /// </summary>
        [PluginCommandHandler(nameof(GetSystemServices), "systemServices")]

        public DtoOperationResult GetSystemServices(string serviceId, ICommandExecutionContext context)
        {
            ICommandContext commandContext = new CommandContext(context.CancelToken, context.TaskProgress,
                context.Metadata);
            try
            {
                Logger.Info("Get system services");

                var getAllSystemServicesTask = _frontController.GetSystemServices(serviceId);

                // The returned services go into the DtoList unmapped, so the controller's items
                // are already DtoSystemService values.
                return DtoOperationResult.Completed(
                    new DtoList<DtoSystemService>(getAllSystemServicesTask.GetAwaiter().GetResult()),
                    GetReturnReferenceValue(context.Metadata));
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to query system services and statuses. (Error:'" + ex.Message + "')");
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        /// <summary>
        /// The third attribute argument marks this command with a resource change mode, which
        /// becomes the rule's RequestModifyMode.
        /// </summary>
        [PluginCommandHandler(nameof(ChangeServiceState), "systemServices", true)]
        public DtoOperationResult ChangeServiceState(string idService, string command, ICommandExecutionContext context)
        {
            // Carries the cancellation token, progress reporter and metadata to the controller as
            // one command context.
            var commandContext =
                new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info($"Change the '{idService}' service state by command '{command}'");

                // The controller's own DtoOperationResult is returned as-is. Only exceptions are
                // converted here.
                return _frontController.ChangeServiceState(idService, command, commandContext);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to change the '{idService}' service state by command '{command}'. (Error:'{ex.Message}')");
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        [PluginCommandHandler(nameof(CreatePools), "storage", true)]
        public DtoOperationResult CreatePools(DtoCreationPoolsParams dtoCreationPoolsParams, ICommandExecutionContext context)
        {
            var commandContext =
                new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info("Create pools");

                // The plugin DTO is converted to the storage-layer creation parameters before the
                // controller sees it.
                var createPoolParams = _componentsModelMapper.Map<Storage.Management.DTO.CreationPoolsParams>(dtoCreationPoolsParams);

                return _frontController.CreatePools(createPoolParams, commandContext);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to create pools . (Error:'" + ex.Message + "')");
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        [PluginCommandHandler(nameof(EditPool), "storage", true)]
        public DtoOperationResult EditPool(DtoEditingPoolParams dtoEditingPoolParams, ICommandExecutionContext context)
        {
            var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info("Edit pool with id '" + dtoEditingPoolParams.PoolId + "'.");

                // The event log entry is written before the edit runs, so it is recorded even when
                // the edit then fails.
                Singleton<Plugin.VSAManagement.EventLog.EventLog>.Instance.WriteEntry(EEventCode.EditPool, context.Metadata, ELogEventSeverity.Info,
                    LocalizationResources.Info.EDIT_POOL);

                // Maps the edit parameters and blocks on the asynchronous edit. The awaiter's
                // result is the operation result returned to the caller.
                var opResult = _frontController.EditPoolAsync(_componentsModelMapper.Map<Storage.Management.DTO.EditingPoolParams>(dtoEditingPoolParams), commandContext).GetAwaiter();
                return opResult.GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to create pool [NodeId:'{((DtoCreationPoolParams)dtoEditingPoolParams).NodeId}']. (Error:'{ex.Message}')");
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        [PluginCommandHandler(nameof(RebuildPool), "storage", true)]
        public DtoOperationResult RebuildPool(DtoRebuildPoolParams dtoRebuildPoolParams, ICommandExecutionContext context)
        {
            var commandContext =
                new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                Logger.Info("Rebuild pool " + dtoRebuildPoolParams.PoolId);

                // The rebuild is logged under the EditPool event code, with the rebuild message as
                // its text.
                Singleton<Plugin.VSAManagement.EventLog.EventLog>.Instance.WriteEntry(EEventCode.EditPool, context.Metadata, ELogEventSeverity.Info, LocalizationResources.Info.REBUILD_POOL);

                // Mapping and blocking follow the same pattern as EditPool, using the rebuild
                // parameter type.
                var opResult = _frontController.RebuildPoolAsync(_componentsModelMapper.Map<Storage.Management.DTO.RebuildPoolParams>(dtoRebuildPoolParams), commandContext).GetAwaiter();
                return opResult.GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to rebuild pool [Name :'{dtoRebuildPoolParams.PoolId}']. (Error:'{ex.Message}')");
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        [PluginCommandHandler(nameof(WipeDisks), "storage", true)]
        public DtoOperationResult WipeDisks(DtoWipeDisksParams checkDisksStateParams, ICommandExecutionContext context)
        {
            var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                // JoinFilter builds the log text from the disk names of the request.
                Logger.Info("WipeDisks for " + StringUtil.JoinFilter(", ", checkDisksStateParams.Disks.Select(p => p.DiskName)));

                // Converts the aliased storage DTO to the storage-layer wipe parameters before
                // calling the controller.
                var checkDisksParams =
                    _componentsModelMapper.Map<Storage.Management.DTO.DtoWipeDisksParams>(checkDisksStateParams);
                var opResult = _frontController.WipeDisksAsync(checkDisksParams, commandContext).GetAwaiter();
                return opResult.GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to check disks '{StringUtil.JoinFilter(", ", checkDisksStateParams.Disks.Select(p => p.DiskName))}' state: {ex.Message}");
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        [PluginCommandHandler(nameof(DeleteDisks), "storage", true)]
        public DtoOperationResult DeleteDisks(DtoDeleteDisksParams deleteDisksParams,
            ICommandExecutionContext context)
        {
            var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                // The disk names of the request are joined for the log line, the same way
                // WipeDisks does it.
                Logger.Info("DeleteDisks for " +
                            StringUtil.JoinFilter(", ", deleteDisksParams.Disks.Select(p => p.DiskName)));

                // Deletion parameters are mapped to the storage-layer type before the controller
                // call.
                var param =
                    _componentsModelMapper.Map<Storage.Management.DTO.DtoDeleteDisksParams>(deleteDisksParams);
                var opResult = _frontController.DeleteDisksAsync(param, commandContext).GetAwaiter();
                return opResult.GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error(
                    $"Failed to check disks '{StringUtil.JoinFilter(", ", deleteDisksParams.Disks.Select(p => p.DiskName))}' state: {ex.Message}");
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }
        [PluginCommandHandler(nameof(DeletePool), "storage", true)]
        public DtoOperationResult DeletePool(DtoDeletePoolParams dtoDeletePoolParams, ICommandExecutionContext context)
        {
            var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                // Logs the pool id, while the failure message below reports the node id instead.
                Logger.Info("Delete pool '" + dtoDeletePoolParams.PoolId + "'");

                // Maps the delete parameters and blocks on the controller's asynchronous delete.
                var opResult = _frontController.DeletePoolAsync(_componentsModelMapper.Map<Storage.Management.DTO.DeletePoolParams>(dtoDeletePoolParams), commandContext).GetAwaiter();
                return opResult.GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to delete pool [node Id:'{dtoDeletePoolParams.NodeId}']. (Error:'{ex.Message}')");
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        [PluginCommandHandler(nameof(GetPhysicalDisks), "storage")]
        public DtoOperationResult GetPhysicalDisks(string nodeId, ICommandExecutionContext context)
        {
            // Builds the command context through GetCommandContext, rather than constructing it
            // inline as most handlers do.
            var commandContext = GetCommandContext(context);

            List<Storage.Management.DTO.StoragePhysicalDisk> physicalDisks;
            try
            {
                physicalDisks = _frontController.GetPhysicalDisksAsync(nodeId, commandContext).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                // Any failure reaches the caller only as "Unknown error."; the real message is
                // written to the log only.
                return new DtoOperationResult(false, "Unknown error.", GetReturnReferenceValue(context.Metadata), true);
            }


            // Each storage disk is mapped to the plugin DtoPhysicalDisk after the try block ends,
            // so an exception during this mapping is not converted into a failed result.
            return DtoOperationResult.Completed(new DtoList<Plugin.VSAManagement.DTO.Storage.DtoPhysicalDisk>(
                physicalDisks.Select(x => { return _componentsModelMapper.Map<Plugin.VSAManagement.DTO.Storage.DtoPhysicalDisk>(x); }).ToList()), GetReturnReferenceValue(context.Metadata));
        }

        /// <summary>
        /// The node ids are passed to the controller unchanged, and the controller's result is
        /// returned directly.
        /// </summary>
        [PluginCommandHandler(nameof(RescanPhysicalDisks), "storage", true)]
        public DtoOperationResult RescanPhysicalDisks(IEnumerable<string> nodesIds, ICommandExecutionContext context)
        {
            var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                var opResult = _frontController.RescanPhysicalDisksAsync(nodesIds, commandContext).GetAwaiter();
                return opResult.GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed rescan physical disks (Error:'" + ex.Message + "')");
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        /// <summary>
        /// The HA validation parameters go to the controller without mapping, unlike most storage
        /// commands here.
        /// </summary>
        [PluginCommandHandler(nameof(ValidateNodes), "storage", true)]
        public DtoOperationResult ValidateNodes(DtoHaValidateConfigParams dtoHaValidateConfigParams, ICommandExecutionContext context)
        {
            var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

            try
            {
                var opResult = _frontController.ValidateNodesAsync(dtoHaValidateConfigParams, commandContext).GetAwaiter();
                return opResult.GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        [PluginCommandHandler(nameof(DeleteStorageAppliance), "storage", true)]
        public DtoOperationResult DeleteStorageAppliance(DtoDeleteAppliance deleteAppliance,
            ICommandExecutionContext context)
        {
            var commandContext = GetCommandContext(context);

            try
            {
                // Logs the appliance id together with the force and mutual removal flags from the
                // request.
                Logger.DebugMethodStarted(
                    $"[NodeId: {deleteAppliance.ApplianceId}, ForceRemove: {deleteAppliance.ForceRemove}, MutualRemove: {deleteAppliance.MutualRemove}]");

                // Maps the delete request to the storage-layer type and blocks on the controller.
                // The result is held until the finish message has been logged.
                var opResult = _frontController.DeleteStorageApplianceAsync(_componentsModelMapper.Map<Storage.Management.DTO.DtoDeleteAppliance>(deleteAppliance), commandContext).GetAwaiter();
                var resultOperation = opResult.GetResult();
                Logger.DebugMethodFinished("DeleteStorageAppliance");

                return resultOperation;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        /// <summary>
        /// The node ids are joined into the start and finish log messages.
        /// </summary>
        [PluginCommandHandler(nameof(FixConnectivity), "storage", true)]
        public DtoOperationResult FixConnectivity(DtoFixConnectivityData connectivityData, ICommandExecutionContext context)
        {
            try
            {
                Logger.DebugMethodStarted($"Fix connectivity for nodeIds '{string.Join(",", connectivityData.NodeIds)}'");
                var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
                // Blocks on the connectivity repair and keeps the returned broken-link
                // information, which is mapped back into a plugin DTO on success.
                var brokenLinksInfo = _frontController.FixConnectivityAsync(_componentsModelMapper.Map<Storage.Management.DTO.DtoFixConnectivityData>(connectivityData), commandContext).GetAwaiter().GetResult();
                Logger.DebugMethodFinished($"Fix connectivity for nodeId '{string.Join(",", connectivityData.NodeIds)}'");
                // The reference flag is passed as true here instead of being derived from the
                // metadata.
                return DtoOperationResult.Completed(_componentsModelMapper.Map<Plugin.VSAManagement.DTO.Storage.Appliance.DtoFixConnectivityInfo>(brokenLinksInfo), true);
            }
            catch (Exception ex)
            {
                // A failure returns its message without logging it, unlike the other handlers.
                return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
            }
        }

        [PluginCommandHandler(nameof(AddStorageAppliance), "storage", true)]
        public DtoOperationResult AddStorageAppliance(DtoApplianceCredentials credentials, ICommandExecutionContext context)
        {
            try
            {
                // Logs the appliance address and user name from the credentials; the password
                // field is not part of this message.
                Logger.Debug("AddStorageAppliance started [Ip: {0}, UserName: {1}]", credentials.Ip, credentials.UserName);

                var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
                // The credentials are mapped to the storage-layer type, and the result is read
                // once the loop begins.
                var opAddApplianceInfo = _frontController.AddStorageApplianceAsync(_componentsModelMapper.Map<Storage.Management.DTO.DtoApplianceCredentials>(credentials), commandContext).GetAwaiter();

                // Writes one event log entry for each appliance address the controller reports as
                // added. If none were added, nothing is logged.
                foreach (var addedHostsIp in opAddApplianceInfo.GetResult().AddedApplianceIps)
                {
                    // Overwrites "entity_name" in the command context's metadata before each
                    // entry, so every event names its own address. After the loop the metadata
                    // keeps the last address.
                    commandContext.Metadata.TryChangeData("entity_name", addedHostsIp);
                    Singleton<Plugin.VSAManagement.EventLog.EventLog>.Instance.WriteEntry(EEventCode.AddAppliance, commandContext.Metadata, ELogEventSeverity.Info, string.Format(LocalizationResources.Info.ADD_APPLIANCE, addedHostsIp, Environment.MachineName));
                }
                Logger.DebugMethodFinished("AddStorageAppliance");
                // Success carries no payload, via Complete(null).
                return DtoOperationResult.Complete(null);
            }
            catch (Exception ex)
            {
                // The failure message is built from the localized error template and the exception
                // text, then both logged and returned.
                var errorMessage = string.Format(Error.ERR_MSG_FAILED_TO_ADD_APPLIANCE, ex.Message);
                Logger.Error(errorMessage);
                Logger.Debug("Stack Trace: " + ex.StackTrace);

                return new DtoOperationResult(false, errorMessage, GetReturnReferenceValue(context.Metadata), true);
            }
        }
    }
}
