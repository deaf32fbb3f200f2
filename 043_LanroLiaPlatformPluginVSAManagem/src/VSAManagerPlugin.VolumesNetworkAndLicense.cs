/*
 * Exposes storage-volume, user SSH, volume listing, performance, network, high-availability
 * network, host, power and license operations as plugin command handlers. Nearly every handler
 * forwards its arguments to `_frontController`, sometimes after an AutoMapper conversion through
 * `_componentsModelMapper`, and wraps the outcome in a `DtoOperationResult`. Most calls are
 * asynchronous and are blocked on with `GetAwaiter().GetResult()`. Caught exceptions are logged
 * and turned into a failed result that carries the reference value taken from the caller's
 * metadata. `ActivateLicense` is the exception: it reports failure inside a completed payload.
 */
using AutoMapper;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.Helpers;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Utils;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using DtoNodeNetwork = LanroLia.Platform.Plugin.VSAManagement.DTO.DtoNodeNetwork;
using LocalizationResources = LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;



namespace LanroLia.Platform.Plugin.VSAManagement;

public partial class VSAManagerPlugin : PlatformPlugin, IVSAManager
{
    #region Virtual Volume Management

    /// <summary>
    /// Deletes the requested volumes through the front controller. After a successful delete, it
    /// writes one informational event-log entry for each requested volume that lives on the local
    /// appliance.
    /// </summary>
    [PluginCommandHandler("DeleteStorageVolume", ["storage"], isOnlineAction: true)]
    public DtoOperationResult DeleteStorageVolume(
        DtoDeleteVolumeParams dtoDeleteVolumeParams,
        ICommandExecutionContext context)
    {
        // Passes the caller's cancel token, progress reporter and metadata on to the front
        // controller, so cancellation and progress reporting reach the delete operation.
        var commandContext = new CommandContext(
            context.CancelToken,
            context.TaskProgress,
            context.Metadata);
        try
        {
            // Maps the plugin DTO to the storage layer's `DeleteStorageVolumeParams`.
            // `GetAwaiter().GetResult()` blocks this handler until the delete finishes and
            // rethrows the original exception rather than an `AggregateException`.
            var result = _frontController.DeleteStorageVolumeAsync(
                _componentsModelMapper.Map<DeleteStorageVolumeParams>(dtoDeleteVolumeParams),
                commandContext).GetAwaiter().GetResult();

            // The `is true` pattern matches only a true value, so a false or unset success flag
            // skips event logging entirely.
            if (result.Successfully is true)
            {
                // Iterates the volumes from the request, not from the result, so each requested
                // volume is considered once the call reports success.
                foreach (var volume in dtoDeleteVolumeParams.Volumes)
                {
                    // Volumes on other nodes get no entry from this handler; only those that the
                    // front controller reports as local are logged.
                    if (_frontController.OperationPerformInLocalAppliance(volume.NodeId) is true)
                    {
                        // Copies the metadata into a new dictionary for each volume, so setting
                        // `entity_name` leaves the shared command metadata unchanged and each
                        // entry carries its own name.
                        var metadataParams = commandContext.Metadata.MetadataCollection.ToDictionary(x => x.Key, x => x.Value);
                        // A volume named `vol1` yields metadata with `entity_name` set to `vol1`,
                        // alongside the copied caller metadata.
                        metadataParams["entity_name"] = volume.VolumeName;
                        // Writes through the `EventLog` singleton with the `DeleteVirtualVolume`
                        // code and Info severity.
                        Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.DeleteVirtualVolume, PlatformPluginCommandMetadata.CreateMetadata(metadataParams), LanroLia.Common.DTO.Events.ELogEventSeverity.Info, LocalizationResources.Info.DELETE_VOLUME);
                    }
                }
            }

            // A result that reports failure is returned unchanged to the caller, with no event
            // written.
            return result;
        }
        catch (Exception e)
        {
            // Joins all requested volume ids with commas for the log line; ids `a` and `b` appear
            // as `a,b`.
            this.Logger.Error($"Failed to delete volume [Id:'{string.Join(',', dtoDeleteVolumeParams.Volumes.Select(x => x.VolumeId))}']. (Error:'{e.ToFormattedString()}')");
            Logger.Debug($"Stack Trace: {e.StackTrace}");

            // Turns the exception into a failed result whose message is the exception text, plus
            // the reference value from the caller's metadata so the reply can be matched to the
            // request.
            return new DtoOperationResult(false, e.Message, this.GetReturnReferenceValue(context.Metadata));
        }
    }

    /// <summary>
    /// Assigns a user to a storage volume by forwarding the request DTO unmapped to the front
    /// controller.
    /// </summary>
    [PluginCommandHandler("AssignUserToStorageVolume", ["storage"], isOnlineAction: true)]
    public DtoOperationResult AssignUserToStorageVolume(
        string nodeId,
        DtoAssignUserToVolumeParams dtoAssignUserToVolumeParams,
        ICommandExecutionContext context)
    {
        // Builds the command context from the caller's cancel token, progress and metadata so the
        // assignment observes them.
        var commandContext = new CommandContext(
            context.CancelToken,
            context.TaskProgress,
            context.Metadata);
        try
        {
            // The log line prints `NodeId` from the DTO, while the call below receives the
            // separate `nodeId` argument.
            Logger.Info($"Assign user '{dtoAssignUserToVolumeParams.UserName}' to volume Id '{dtoAssignUserToVolumeParams.VolumeId}' on node '{dtoAssignUserToVolumeParams.NodeId}'");
            // The front controller's `DtoOperationResult` is returned as is, so its success flag
            // and payload reach the caller untouched.
            return _frontController.AssignUserToVolumeAsync(nodeId,
                dtoAssignUserToVolumeParams,
                commandContext).GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            this.Logger.Error($"Failed to assign user. (Error:'{e.Message}')");
            Logger.Debug($"Failed to assign user.  StackTrace: {e.StackTrace}");

            // Failures become a failed result carrying the exception message and the caller's
            // reference value.
            return new DtoOperationResult(false, e.Message, this.GetReturnReferenceValue(context.Metadata));
        }
    }
    #endregion

    #region Users Management

    /// <summary>
    /// Applies a user's SSH settings: whether SSH connections are allowed for the user and whether
    /// the SSH service is enabled.
    /// </summary>
    [PluginCommandHandler("ChangeUserSshConfig", ["ssh"], isOnlineAction: true)]
    public DtoOperationResult ChangeUserSshConfig(
        DtoSetUserSshParams userSshParams,
        ICommandExecutionContext context)
    {
        // The context shares the caller's cancellation and progress with the SSH change.
        var commandContext = new CommandContext(
            context.CancelToken,
            context.TaskProgress,
            context.Metadata);
        try
        {
            // Reads `UserIdentity.Name`; a null identity throws here and is returned as a failed
            // result by the catch below.
            Logger.Info($"Change user SSH configuration. [AllowSshConnetion: {userSshParams.AllowSshConnection}, User: {userSshParams.UserIdentity.Name}, EnableSsh: {userSshParams.EnableSshService}]");
            // The awaited call produces no value; reaching the next line means the change
            // completed without an exception.
            _frontController.ChangeUserSshConfigAsync(userSshParams, commandContext).GetAwaiter().GetResult();
            // Success is reported with the parameterless `Completed()`, which takes no reference
            // value.
            return DtoOperationResult.Completed();
        }
        catch (Exception e)
        {
            this.Logger.Error($"Failed to assign user. (Error:'{e.Message}')");
            Logger.Debug($"Failed to assign user.  StackTrace: {e.StackTrace}");

            return new DtoOperationResult(false, e.Message, this.GetReturnReferenceValue(context.Metadata));
        }
    }
    #endregion

    #region Node management

    /// <summary>
    /// Получение списка томов.
    /// </summary>
    /// <param name="getVolumesInfo">Значение запроса списка томов.</param>
    /// <param name="context">Контекст выполнения команды. </param>
    /// <returns></returns>
    [PluginCommandHandler("GetVolumesInfo", ["storage"])]
    public DtoOperationResult GetVolumesInfo(DTO.Storage.DtoGetVolumesInfo getVolumesInfo, ICommandExecutionContext context)
    {
        // Takes the command context from the `GetCommandContext` helper instead of constructing
        // one inline.
        var commandContext = GetCommandContext(context);
        try
        {
            // Converts the plugin request to the storage layer's `DtoGetVolumesInfo`, then blocks
            // until the volume list is returned.
            var storagesResult = _frontController.GetVolumesInfoAsync(_componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoGetVolumesInfo>(getVolumesInfo), commandContext).GetAwaiter().GetResult();
            // Maps the storage result back to the plugin's `DtoVolumesInfo` before wrapping it, so
            // callers only see plugin DTO types.
            return DtoOperationResult.Completed(_componentsModelMapper.Map<DTO.Storage.DtoVolumesInfo>(storagesResult), this.GetReturnReferenceValue(context.Metadata));
        }
        catch (ArgumentException e)
        {
            this.Logger.Error(e.Message);
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            // An `ArgumentException` gets an `InvalidParameter` status attached, letting callers
            // tell bad input apart from other failures. This catch has to stay ahead of the
            // general `Exception` catch, or that catch would take these exceptions too.
            var status = DtoStatus.InvalidParameter(e.Message, e);
            return new DtoOperationResult(false, e.Message, status, this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            this.Logger.Error(e.Message);
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            // Any other exception gives a failed result with the message but no status object.
            var status = new DtoOperationResult(false, e.Message, this.GetReturnReferenceValue(context.Metadata));
            return status;
        }
    }

    #endregion

    #region Performance

    /// <summary>
    /// Получает параметры производительности узла.
    /// </summary>
    /// <param name="nodeId">Идентификатор узла.</param>
    /// <param name="resourceGroup">Группа данных.</param>
    /// <param name="query">Параметры запроса сведений о производительности узла.</param>
    /// <param name="context">Контекст выполнения команды.</param>
    /// <returns></returns>
    [PluginCommandHandler("GetResourceStatistic", ["storage"])]
    public DtoOperationResult GetResourceStatistic(string nodeId,
                                                   string resourceGroup,
                                                   DtoPerformanceDataQuery query,
                                                   ICommandExecutionContext context)
    {
        // Queries resource statistics synchronously; no command context is built, so the call has
        // no cancellation or progress wiring.
        try
        {
            Logger.Debug($"Getting the resource monitor statistic [Node:'{nodeId}', Group:'{resourceGroup}']");
            // The node id, resource group and query are forwarded unchanged, and the statistic
            // object becomes the payload.
            return DtoOperationResult.Complete(_frontController.GetResourceStatistic(nodeId, resourceGroup, query));
        }
        catch (Exception e)
        {
            this.Logger.Error($"Failed to get resource statistic for node [Id:'{nodeId}']. (Error:'{e.Message}')");
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            // The caller receives the fixed text "Unknown error."; the real exception message
            // appears only in the error log.
            return new DtoOperationResult(false, "Unknown error.", this.GetReturnReferenceValue(context.Metadata));
        }
    }

    #endregion

    #region HA Management

    /// <summary>
    /// Получить информацию о сетевых настройках узла
    /// </summary>
    /// <param name="hostId">Id хоста</param>
    /// <param name="context">Контекст выполнения команды.</param>
    /// <returns></returns>
    [PluginCommandHandler("GetNodeNetwork", ["network"])]
    public DtoOperationResult GetNodeNetwork(string hostId, ICommandExecutionContext context)
    {
        // Collects the network adapters of a host's storage networks into one flat list.
        try
        {
            // `GetStorageNetwork` yields a collection of networks, each with its own `Id` and
            // `Adapters`.
            var result = _frontController.GetStorageNetwork(hostId).GetAwaiter().GetResult();

            // Only a null result counts as not found. An empty collection falls through and
            // succeeds with an empty adapter list.
            if (result == null)
            {
                // This not-found result carries no reference value, unlike the success and
                // exception paths.
                return new DtoOperationResult(false, "Network was not found.");
            }

            // Flattens the adapters of every network; networks with 2 and 3 adapters give one list
            // of 5 adapters.
            return DtoOperationResult.Completed(new DtoList<DtoNetworkAdapter>(
                result.SelectMany(it => it.Adapters.Select(c =>
                {
                    // Sets `HostId` on each adapter to the `Id` of the network that contains it,
                    // so entries from different networks stay traceable after flattening.
                    c.HostId = it.Id;
                    return c;
                }))), this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            this.Logger.Error($"Error in GetNodeNetwork: {e.Message}");
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            // The failed result still carries an empty list as its payload.
            return new DtoOperationResult(false, e.Message, new DtoList<DtoNodeNetwork>(new List<DtoNodeNetwork>()), this.GetReturnReferenceValue(context.Metadata));
        }
    }
    /// <summary>
    /// Получить информацию о поддержке RDMA
    /// </summary>
    /// <param name="nodeId">Id узла</param>
    /// <param name="context">Контекст выполнения команды.</param>
    /// <returns></returns>
    [PluginCommandHandler("GetRdmaSupport", ["network"])]
    public DtoOperationResult GetRdmaSupport(string nodeId, ICommandExecutionContext context)
    {
        try
        {
            // Asks the front controller for RDMA support information on the given node.
            var result = _frontController.GetRdmaSupportAsync(nodeId).GetAwaiter().GetResult();

            // A null result is reported as not found; an empty collection succeeds with an empty
            // list.
            if (result == null)
            {
                return new DtoOperationResult(false, "Network was not found.");
            }

            // Wraps the returned items in a `DtoList` payload.
            return DtoOperationResult.Completed(new DtoList<DtoRdmaSupportInfo>(result), this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            this.Logger.Error($"Error in GetRdmaSupport: {e.Message}");
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            // As in `GetNodeNetwork`, the failure path returns an empty list payload together with
            // the error message.
            return new DtoOperationResult(false, e.Message, new DtoList<DtoRdmaSupportInfo>(new List<DtoRdmaSupportInfo>()), this.GetReturnReferenceValue(context.Metadata));
        }
    }

    /// <summary>
    /// Gets the management network adapter.
    /// </summary>
    /// <param name="context">Контекст выполнения команды. </param>
    /// <returns></returns>
    [PluginCommandHandler("GetManagementAdapter")]
    public DtoOperationResult GetManagementAdapter(ICommandExecutionContext context)
    {
        try
        {
            // Looks up the management network adapter; this handler takes no arguments besides the
            // context.
            var result = _frontController.GetManagementAdapter().GetAwaiter().GetResult();

            if (result == null)
            {
                // A null adapter gives a failed result with a fixed message and no reference
                // value.
                return new DtoOperationResult(false, "Management network adapter was not found.");
            }

            // The adapter object is returned directly as the payload, with no mapping.
            return DtoOperationResult.Completed(result, this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            this.Logger.Error($"Error in GetManagementAdapter: {e.Message}");
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            // On exception the result is flagged with `isOnlineFault: true`, which the
            // null-adapter result above does not set.
            return new DtoOperationResult(
                false,
                e.Message,
                this.GetReturnReferenceValue(context.Metadata),
                isOnlineFault: true);
        }
    }

    #endregion

    #region HA Network tasks 

    /// <summary>
    /// Валидация конфигурации HA сетей
    /// </summary>
    /// <param name="networksConfig"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("ValidateHaNetworkConfig", ["network"], isOnlineAction: true)]
    public DtoOperationResult ValidateHaNetworkConfig(DtoHaNetworksConfig networksConfig, ICommandExecutionContext context)
    {
        // Validates a high-availability network configuration, with the caller's cancellation and
        // progress passed through.
        var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        try
        {
            // Blocks until the front controller has checked the supplied `networksConfig`.
            var result = _frontController.ValidateNetworkConfigAsync(networksConfig, commandContext).GetAwaiter().GetResult();

            // The operation is reported as completed whenever validation returns, whatever the
            // individual outcomes; each outcome is an item in the container list.
            return DtoOperationResult.Completed(
                new DtoContainerList<DtoNetworkValidationResult>(result),
                this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            this.Logger.Error($"Error in ValidateHaNetworkConfig: {e.Message}");
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    /// <summary>
    /// Подготавливает (настраивает адаптеры) локальный узел для добавления в HA
    /// </summary>
    /// <param name="networksConfig"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("PrepareHaLocalNodeNetwork", ["network"], isOnlineAction: true)]
    public DtoOperationResult PrepareHaLocalNodeNetwork(DtoHaNetworksConfig networksConfig, ICommandExecutionContext context)
    {
        // Configures the local node's adapters for joining high availability, using the caller's
        // cancellation and progress.
        var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        try
        {
            // Returns a single preparation result, which is wrapped in a `DtoContainer` rather
            // than a list.
            var result = _frontController.PrepareLocalNetworksAsync(networksConfig, commandContext).GetAwaiter().GetResult();

            return DtoOperationResult.Completed(new DtoContainer<DtoNetworkValidationPreparingResult>(result), this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            this.Logger.Error($"Error in PrepareHaLocalNodeNetwork: {e.Message}");
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    /// <summary>
    /// Валидация (проверка настроек адаптеров) локального узла для добавления в HA
    /// </summary>
    /// <param name="networksConfig"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("ValidateHaLocalNodeNetwork", ["network"], isOnlineAction: true)]
    public DtoOperationResult ValidateHaLocalNodeNetwork(DtoHaNetworksValidationConfig networksConfig, ICommandExecutionContext context)
    {
        // Checks the local node's adapter settings against a high-availability validation
        // configuration.
        var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        try
        {
            // Blocks on the local validation; its per-network outcomes become the payload below.
            var result = _frontController.ValidateLocalNodeNetworkAsync(networksConfig, commandContext).GetAwaiter().GetResult();

            // As in `ValidateHaNetworkConfig`, a completed result only means validation ran; pass
            // or fail lives in the list items.
            return DtoOperationResult.Completed(new DtoContainerList<DtoNetworkValidationResult>(result), this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            this.Logger.Error($"Error in ValidateHaLocalNodeNetwork: {e.Message}");
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    /// <summary>
    /// Откат изменений (настроек адаптеров) локального узла которые были выполнены при подготовке сети
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("RollbackHaLocalNodeNetwork", ["network"], isOnlineAction: true)]
    public DtoOperationResult RollbackHaLocalNodeNetwork(IEnumerable<DtoTransaction> transactions, ICommandExecutionContext context)
    {
        // Undoes local adapter changes by replaying the given transactions through the front
        // controller.
        var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        try
        {
            // The transactions are passed through unchanged; the call returns no value to forward.
            _frontController.RollbackLocalNetworkAsync(transactions, commandContext).GetAwaiter().GetResult();

            // Success carries a null payload plus the reference value.
            return DtoOperationResult.Completed(null, this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            this.Logger.Error($"Error in RollbackHaLocalNodeNetwork: {e.Message}");
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    /// <summary>
    /// Отправляет запросы на изменение адаптеров сети
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("ChangeNodesNetworkAdapterSettings", ["network"], isOnlineAction: true)]
    public DtoOperationResult ChangeNodesNetworkAdapterSettings(DtoNodesNetworkAdapterSettings adapterSettings, ICommandExecutionContext context)
    {
        // Sends adapter setting changes for the nodes described in `adapterSettings`.
        var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        try
        {
            // Completion of this awaited call is the only success signal; no result is inspected.
            _frontController.UpdateNodesNetworkAdapterSettingsAsync(adapterSettings, commandContext).GetAwaiter().GetResult();

            // Success uses `Complete()` with no payload or reference value.
            return DtoOperationResult.Complete();
        }
        catch (Exception e)
        {
            this.Logger.Error($"Error in ChangeNodesNetworkAdapterSettings: {e.Message}");
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    #endregion

    #region Appliance Management

    /// <summary>
    /// Изменить настройки часового пояса
    /// </summary>
    /// <param name="dtoTimeZoneSettings"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("ChangeTimeZoneSettings", ["system"], isOnlineAction: true)]
    public DtoOperationResult ChangeTimeZoneSettings(DtoTimeZoneSettings dtoTimeZoneSettings, ICommandExecutionContext context)
    {
        // Applies new time-zone settings through a synchronous front-controller call; nothing is
        // awaited here.
        var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        try
        {
            // Any failure inside this call reaches the caller only as an exception caught below.
            _frontController.ChangeTimeZoneSettings(dtoTimeZoneSettings, commandContext);

            return DtoOperationResult.Completed(null, this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            Logger.Error($"Error in ChangeTimeZoneSettings: {e.Message}");
            Logger.Trace($"Error in ChangeTimeZoneSettings: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    /// <summary>
    /// Изменить настройки имени хоста
    /// </summary>
    /// <param name="newHostName"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("ChangeHostNetworkSettings", ["network"], isOnlineAction: true)]
    public DtoOperationResult ChangeHostNetwokrSettings(string newHostName, ICommandExecutionContext context)
    {
        var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        try
        {
            // Rejects a host name already used by a non-local appliance; the local appliance is
            // excluded, so it can keep its own name. With partners `node-a` and `node-b`, the name
            // `node-b` makes `All` false and returns the error. With no partners, `All` on an
            // empty sequence is true and the change proceeds. The `!=` comparison is ordinal and
            // case-sensitive.
            if (_frontController.Appliances.Where(x => !x.Value.IsLocal).All(x => x.Value.HostName != newHostName) == false)
            {
                // Returns a localized error result without throwing, so the change is never
                // attempted.
                return new DtoOperationResult(false, LocalizationResources.Error.ERR_MSG_PARTNERS_SAME_HOSTNAME, this.GetReturnReferenceValue(context.Metadata));
            }

            // Runs only after the uniqueness check has passed.
            _frontController.ChangeHostNetworkSettings(newHostName, commandContext);

            return DtoOperationResult.Completed(null, this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            Logger.Error($"Error in ChangeTimeZoneSettings: {e.Message}");
            Logger.Trace($"Error in ChangeTimeZoneSettings: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    /// <summary>
    /// Изменить состояние питания - выключить хост
    /// </summary>
    /// <param name="hostId"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("PowerOff", ["system"], isOnlineAction: true)]
    public DtoOperationResult ChangePowerStateOff(string hostId, ICommandExecutionContext context)
    {
        var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        try
        {
            // Power-off and reset share `ChangePowerState`; the only difference between the two
            // handlers is the `PowerAction` value set here.
            var dtoPowerState = new DtoPowerStateSettings
            {
                PowerAction = DtoPowerAction.Off
            };

            // The target host is identified by `hostId`; the call is synchronous and its outcome
            // is judged only by whether it throws.
            _frontController.ChangePowerState(hostId, dtoPowerState, commandContext);

            return DtoOperationResult.Completed(
                null, this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            Logger.Error($"Error in ChangePowerStateOff: {e.Message}");
            Logger.Trace($"Error in ChangePowerStateOff: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    /// <summary>
    /// Изменить состояние питания - перезагрузить хост
    /// </summary>
    /// <param name="hostId"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("PowerReset", ["system"], isOnlineAction: true)]
    public DtoOperationResult ChangePowerStateReset(string hostId, ICommandExecutionContext context)
    {
        var commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
        try
        {
            // Builds reset settings that go through the same `ChangePowerState` path as power-off.
            var dtoPowerState = new DtoPowerStateSettings
            {
                PowerAction = DtoPowerAction.Reset
            };

            // Any exception from the reset request is caught below and returned as a failed
            // result.
            _frontController.ChangePowerState(hostId, dtoPowerState, commandContext);

            return DtoOperationResult.Completed(null, this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            Logger.Error($"Error in ChangePowerStateReset: {e.Message}");
            Logger.Trace($"Error in ChangePowerStateReset: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
        }
    }

    /// <summary>
    /// Reads license information through the front controller and maps it to the plugin's
    /// `DtoLicenseInfo`.
    /// </summary>
    [PluginCommandHandler("GetLicenseInfo")]
    public DtoOperationResult GetLicenseInfo(ICommandExecutionContext context)
    {
        // Uses the `GetCommandContext` helper for the context, as `GetVolumesInfo` does.
        var commandContext = GetCommandContext(context);
        try
        {
            // Blocks on the asynchronous license query before mapping.
            var result = _frontController.GetLicenseInfo(commandContext).GetAwaiter().GetResult();

            return DtoOperationResult.Completed(_componentsModelMapper.Map<DtoLicenseInfo>(result), this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            this.Logger.Error(e.Message);
            Logger.Debug($"Stack Trace: {e.StackTrace}");
            return new DtoOperationResult(false, e.Message, new DtoList<DtoWidget>(new List<DtoWidget>(0)), this.GetReturnReferenceValue(context.Metadata));
        }
    }

    /// <summary>
    /// Activate the license
    /// </summary>
    /// <param name="dtoFileUpload"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    [PluginCommandHandler("ActivateLicense", ["storage"], isOnlineAction: true)]
    public DtoOperationResult ActivateLicense(DtoFileUpload dtoFileUpload, ICommandExecutionContext context)
    {
        // Activates a license from an uploaded file, using a context from `GetCommandContext`.
        var commandContext = GetCommandContext(context);
        try
        {
            // Maps the upload DTO to `LicenseUpload` and calls the front controller synchronously.
            var result = _frontController.ActivateLicense(_componentsModelMapper.Map<LicenseUpload>(dtoFileUpload), commandContext);
            // The activation outcome is mapped to `DtoActivateLicenseOperationResult`, whose own
            // fields carry the success status.
            return DtoOperationResult.Completed(_componentsModelMapper.Map<DtoActivateLicenseOperationResult>(result), this.GetReturnReferenceValue(context.Metadata));
        }
        catch (Exception e)
        {
            // Exceptions are neither logged nor reported as a failed operation. The outer result
            // is Completed, and the failure shows only as `Success = false` with the exception
            // message in the payload, so callers must check that flag.
            return DtoOperationResult.Completed(new DtoActivateLicenseOperationResult { Success = false, Message = e.Message}, this.GetReturnReferenceValue(context.Metadata));
        }
    }
    
    #endregion
}
