/*
 * Builds command parameters and sends them as named commands to one plugin, through the plugin
 * service taken from an IPluginServiceProvider. Each Execute helper follows the same chain: it
 * makes metadata with CreateMetadata, wraps it with the arguments through
 * CommandParameters.Create, and calls PluginService.ExecuteCommand with the stored PluginUid. Task
 * helpers hand the raw response to CommandHelper.CreateOperationResult and return an
 * AsyncOperationResult. Get and referenced helpers throw CommandExecutionException when no
 * response comes back, and their generic forms unwrap the result as a DtoBase subtype. The
 * constructor sets the session context, plugin uid and service, and every later call reads them.
 */
using LanroLia.Common.Task;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.Services;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using System.Collections.Generic;
using NLog;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    /// <summary>
    /// Subclasses pick one Execute overload per operation, and that choice fixes three settings:
    /// synchronous or asynchronous execution, whether the metadata asks for a reference
    /// (returnReference), and, where a task type is passed, whether the task is TaskType.User or
    /// TaskType.Internal.
    /// </summary>
    internal class DataServiceAdapterBase
    {
        private ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This static initializer reads the provider's mapper once, when the type's static fields
        /// are initialized, so a value assigned to that provider field afterwards is not seen
        /// through Mapper.
        /// </summary>
        protected static IModelsMapper Mapper = VSAManagmentRestProvider._componentsModelMapper;
        
        protected SessionContext SessionContext;
        protected IPluginsService PluginService;

        protected LanroLia.Common.ComponentModel.ComponentUid PluginUid;

        /// <summary>
        /// Plugin uid and service are copied from the provider once, so later changes in the
        /// provider do not reach this instance; every ExecuteCommand call targets these two values.
        /// </summary>
        public DataServiceAdapterBase(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider)
        {
            SessionContext = sessionContext;
            PluginUid = pluginServiceProvider.PluginUid;
            PluginService = pluginServiceProvider.PluginService;
        }

        /// <summary>
        /// For callers without a session, metadata is built from a newly constructed SessionContext
        /// instead of one passed in.
        /// </summary>
        public DataServiceAdapterBase(IPluginServiceProvider pluginServiceProvider) : this(new SessionContext(), pluginServiceProvider)
        {
        }

        /// <summary>
        /// Builds five metadata entries from the action key and entity: the entity type becomes its
        /// property-name key through NamesManager, and the action key also yields a type_info value
        /// through VSACommandMetadataActionsInfo; returnReference is passed on to CommandMetadata
        /// unchanged.
        /// </summary>
        protected virtual ICommandMetadata CreateMetadata(string actionTypeKey, VSACommandMetadata.EntityDescriptor entity, bool returnReference = true)
        {
            var rawMetadata = new Dictionary<string, string>
            {
                {"action_type", actionTypeKey},
                {"entity_id", entity.EntityId},
                {"entity_type_info", NamesManager.GetPropertyNameKey(entity.EntityTypeInfo)},
                {"entity_name", entity.EntityName},
                {"type_info", VSACommandMetadataActionsInfo.GetActionType(actionTypeKey)}
            };

            var result = CommandMetadata.CreateMetadata(rawMetadata, SessionContext, returnReference);
            return result;
        }

        /// <summary>
        /// Metadata with no entries and returnReference false, used when a command has no action or
        /// entity to describe.
        /// </summary>
        protected virtual ICommandMetadata CreateMetadata()
        {
            var rawMetadata = new Dictionary<string, string>
            {
            };

            var result = CommandMetadata.CreateMetadata(rawMetadata, SessionContext, false);
            return result;
        }

        /// <summary>
        /// No task type is given to CommandParameters.Create here, unlike the visibleInTasks and
        /// internal overloads below.
        /// </summary>
        protected virtual CommandParameters CreatePluginCommandParameters(CommandExecutionType executionType, params object[] args)
        {
            var meta = CreateMetadata();
            return CommandParameters.Create(executionType, meta, args);
        }

        protected virtual CommandParameters CreateAsyncPluginCommandParameters(string actionTypeKey, VSACommandMetadata.EntityDescriptor entity, bool returnReference, params object[] args)
        {
            return CreatePluginCommandParameters(actionTypeKey, CommandExecutionType.Asynchronous, entity, returnReference, args);
        }

        /// <summary>
        /// The async helper with returnReference fixed to true.
        /// </summary>
        protected virtual CommandParameters CreateAsyncReferencedPluginCommandParameters(string actionTypeKey, VSACommandMetadata.EntityDescriptor entity, params object[] args)
        {
            return CreateAsyncPluginCommandParameters(actionTypeKey, entity, true, args);
        }

        protected virtual CommandParameters CreateSyncPluginCommandParameters(string actionTypeKey, VSACommandMetadata.EntityDescriptor entity, bool returnReference, params object[] args)
        {
            return CreatePluginCommandParameters(actionTypeKey, CommandExecutionType.Synchronous, entity, returnReference, args);
        }

        /// <summary>
        /// Common path for the async and sync wrappers above: the caller chooses the execution
        /// type, and no task type is passed.
        /// </summary>
        protected virtual CommandParameters CreatePluginCommandParameters(string actionTypeKey, CommandExecutionType callType, VSACommandMetadata.EntityDescriptor entity, bool returnReference, params object[] args)
        {
            var meta = CreateMetadata(actionTypeKey, entity, returnReference);
            return CommandParameters.Create(callType, meta, args);
        }

        protected virtual CommandParameters CreatePluginCommandParameters(string actionTypeKey, CommandExecutionType callType, bool visibleInTasks, VSACommandMetadata.EntityDescriptor entity,
            bool returnReference, params object[] args)
        {
            // For example, ExecuteAsyncInvisibleTaskCommand passes false, so its task is created
            // as TaskType.Internal; true gives TaskType.User.
            var taskType = visibleInTasks ? TaskType.User : TaskType.Internal;
            var meta = CreateMetadata(actionTypeKey, entity, returnReference);
            return CommandParameters.Create(callType, taskType, meta, args);
        }

        /// <summary>
        /// Same as the visibleInTasks overload with that flag false: the task type is always
        /// Internal.
        /// </summary>
        protected virtual CommandParameters CreateInternalCommandParameters(string actionTypeKey, CommandExecutionType callType, VSACommandMetadata.EntityDescriptor entity,
            bool returnReference, params object[] args)
        {
            var meta = CreateMetadata(actionTypeKey, entity, returnReference);
            return CommandParameters.Create(callType, TaskType.Internal, meta, args);
        }

        /// <summary>
        /// Task commands skip ValidateCommandResponse: a null PluginService makes the ?. call yield
        /// null, and that value goes straight to CommandHelper.CreateOperationResult.
        /// </summary>
        protected virtual AsyncOperationResult ExecuteTaskCommand(string commandName, CommandParameters pars)
        {
            var operationResultResponse = PluginService?.ExecuteCommand(PluginUid, commandName, pars);

            return Adapters.Platform.CommandHelper.CreateOperationResult(operationResultResponse);
        }

        /// <summary>
        /// Always asynchronous; returnReference only reaches the metadata.
        /// </summary>
        protected virtual AsyncOperationResult ExecuteTaskCommand(string commandName, string actionKey, VSACommandMetadata.EntityDescriptor entity,
            bool returnReference, params object[] pluginDtoArgs)
        {
            var pars = CreateAsyncPluginCommandParameters(actionKey, entity, returnReference, pluginDtoArgs);
            return ExecuteTaskCommand(commandName, pars);
        }

        /// <summary>
        /// Asynchronous, with visibleInTasks false, so the parameters carry TaskType.Internal.
        /// </summary>
        protected virtual AsyncOperationResult ExecuteAsyncInvisibleTaskCommand(string commandName, string actionKey, VSACommandMetadata.EntityDescriptor entity,
            bool returnReference, params object[] pluginDtoArgs)
        {
            var pars = CreatePluginCommandParameters(actionKey, CommandExecutionType.Asynchronous, false, entity, returnReference, pluginDtoArgs);
            return ExecuteTaskCommand(commandName, pars);
        }

        /// <summary>
        /// The referenced variants set returnReference to true, and ExecuteUnreferencedTaskCommand
        /// below sets it to false; all other arguments are forwarded unchanged.
        /// </summary>
        protected virtual AsyncOperationResult ExecuteReferencedTaskCommand(string commandName, string actionKey, VSACommandMetadata.EntityDescriptor entity,
            params object[] pluginDtoArgs)
        {
            return ExecuteTaskCommand(commandName, actionKey, entity, true, pluginDtoArgs);
        }

        protected virtual AsyncOperationResult ExecuteReferencedInvisibleTaskCommand(string commandName, string actionKey, VSACommandMetadata.EntityDescriptor entity,
            params object[] pluginDtoArgs)
        {
            return ExecuteAsyncInvisibleTaskCommand(commandName, actionKey, entity, true, pluginDtoArgs);
        }

        protected virtual AsyncOperationResult ExecuteUnreferencedTaskCommand(string commandName, string actionKey, VSACommandMetadata.EntityDescriptor entity,
            params object[] pluginDtoArgs)
        {
            return ExecuteTaskCommand(commandName, actionKey, entity, false, pluginDtoArgs);
        }

        /// <summary>
        /// Synchronous, with empty metadata; when PluginService is null the ?. call yields null and
        /// ValidateCommandResponse throws.
        /// </summary>
        protected virtual CommandResponse ExecuteGetCommand(string commandName, params object[] pluginDtoArgs)
        {
            var pars = CreatePluginCommandParameters(CommandExecutionType.Synchronous, pluginDtoArgs);
            
            var response = PluginService?.ExecuteCommand(PluginUid, commandName, pars);

            ValidateCommandResponse(response);
            return response;
        }

        protected virtual CommandResponse ExecuteGetCommand(string commandName, VSACommandMetadata.EntityDescriptor entity, params object[] pluginDtoArgs)
        {
            // The action key is empty and returnReference is false, so the metadata describes only
            // the entity.
            var pars = CreateSyncPluginCommandParameters(string.Empty, entity, false, pluginDtoArgs);
            
            var response = PluginService?.ExecuteCommand(PluginUid, commandName, pars);

            ValidateCommandResponse(response);
            return response;
        }

        /// <summary>
        /// The untyped overload already throws on a null response; CommandHelper then reads the
        /// result value as TResult.
        /// </summary>
        protected virtual TResult ExecuteGetCommand<TResult>(string commandName, params object[] pluginDtoArgs) where TResult : DtoBase
        {
            var response = ExecuteGetCommand(commandName, pluginDtoArgs);
            
            ValidateCommandResponse(response);
            return CommandHelper.GetOperationResultValue<TResult>(response);
        }
        
        protected virtual TResult ExecuteGetCommand<TResult>(string commandName, VSACommandMetadata.EntityDescriptor entity, params object[] pluginDtoArgs) where TResult : DtoBase
        {
            var response = ExecuteGetCommand(commandName, entity, pluginDtoArgs);
            
            ValidateCommandResponse(response);
            return CommandHelper.GetOperationResultValue<TResult>(response);
        }

        /// <summary>
        /// Always requests a reference (returnReference true) and lets the caller choose sync or
        /// async; no task type is passed.
        /// </summary>
        protected virtual CommandResponse ExecuteReferencedCommand(string commandName, string actionKey, CommandExecutionType callType, VSACommandMetadata.EntityDescriptor entity,
            params object[] pluginDtoArgs)
        {
            var pars = CreatePluginCommandParameters(actionKey, callType, entity, true, pluginDtoArgs);

            var response = PluginService?.ExecuteCommand(PluginUid, commandName, pars);

            ValidateCommandResponse(response);
            return response;
        }

        /// <summary>
        /// Same as above, but visibleInTasks also selects TaskType.User or TaskType.Internal.
        /// </summary>
        protected virtual CommandResponse ExecuteReferencedCommand(string commandName, string actionKey, CommandExecutionType callType, bool visibleInTasks, VSACommandMetadata.EntityDescriptor entity,
            params object[] pluginDtoArgs)
        {
            var pars = CreatePluginCommandParameters(actionKey, callType, visibleInTasks, entity, true, pluginDtoArgs);

            var response = PluginService?.ExecuteCommand(PluginUid, commandName, pars);

            ValidateCommandResponse(response);
            return response;
        }

        protected virtual TResult ExecuteReferencedCommand<TResult>(string commandName, string actionKey, CommandExecutionType callType,
            VSACommandMetadata.EntityDescriptor entity, params object[] pluginDtoArgs) where TResult : DtoBase
        {
            var response = ExecuteReferencedCommand(commandName, actionKey, callType, entity, pluginDtoArgs);

            ValidateCommandResponse(response);
            return CommandHelper.GetOperationResultValue<TResult>(response);
        }

        /// <summary>
        /// Like ExecuteReferencedCommand, but the parameters always carry TaskType.Internal.
        /// </summary>
        protected virtual CommandResponse ExecuteInternalReferencedCommand(string commandName, string actionKey, CommandExecutionType callType, VSACommandMetadata.EntityDescriptor entity,
            params object[] pluginDtoArgs)
        {
            var pars = CreateInternalCommandParameters(actionKey, callType, entity, true, pluginDtoArgs);

            var response = PluginService?.ExecuteCommand(PluginUid, commandName, pars);

            ValidateCommandResponse(response);
            return response;
        }

        protected virtual TResult ExecuteInternalReferencedCommand<TResult>(string commandName, string actionKey, CommandExecutionType callType,
            VSACommandMetadata.EntityDescriptor entity, params object[] pluginDtoArgs) where TResult : DtoBase
        {
            var response = ExecuteInternalReferencedCommand(commandName, actionKey, callType, entity, pluginDtoArgs);

            ValidateCommandResponse(response);
            return CommandHelper.GetOperationResultValue<TResult>(response);
        }

        /// <summary>
        /// Differs from the generic internal overload above only in its last step, which unwraps
        /// with GetOperationResultValueWithoutValidation; a null response still throws.
        /// </summary>
        protected virtual TResult ExecuteInternalReferencedCommandWithoutValidation<TResult>(string commandName, string actionKey, CommandExecutionType callType,
            VSACommandMetadata.EntityDescriptor entity, params object[] pluginDtoArgs) where TResult : DtoBase
        {
            var response = ExecuteInternalReferencedCommand(commandName, actionKey, callType, entity, pluginDtoArgs);

            ValidateCommandResponse(response);
            return CommandHelper.GetOperationResultValueWithoutValidation<TResult>(response);
        }

        /// <summary>
        /// Checks nothing but null; the caller or CommandHelper handles any other content of the
        /// response.
        /// </summary>
        private void ValidateCommandResponse(CommandResponse response)
        {
            if (response == null)
            {
                throw new CommandExecutionException("Failed to get command response.");
            }
        }
    }
}
