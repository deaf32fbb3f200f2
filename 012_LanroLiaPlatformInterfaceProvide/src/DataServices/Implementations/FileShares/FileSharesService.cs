/*
 * Sends file share requests to the plugin whose uid comes from the plugin info service and maps
 * the returned DTOs to API models through a shared mapper. Queries run with CachedOrExecute and
 * empty metadata. ExecuteAndGetResult unwraps their operation result and turns any failure into a
 * FileShareServiceException with status 500. Create, edit and remove calls run with Execute and
 * ShowIndicatorAndCreateTask and carry metadata naming the action and the affected share.
 * Reservation changes use the default task type and empty metadata. All writes go through
 * ExecuteAsTask and return an asynchronous operation result.
 */
using Newtonsoft.Json;

using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Services;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.Platform;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.FileShares;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.FileShares
{
    internal partial class FileSharesService : IFileSharesService
    {
        private readonly SessionContext _sessionContext;
        private readonly IVSAManagementPluginInfoService _pluginInfo;
        private readonly IPluginsService _pluginService;   
        private readonly ComponentUid _pluginUid;
        /// <summary>
        /// Static, so it is read once when the type is initialized. The provider's mapper must
        /// exist by then, and later reassignments of that field are not seen here.
        /// </summary>
        private static readonly IModelsMapper _mapper = VSAManagmentRestProvider._componentsModelMapper;

        public FileSharesService(IPlatform platform, IVSAManagementPluginInfoService pluginInfo, SessionContext sessionContext) 
        {
            _sessionContext = sessionContext;
            _pluginInfo = pluginInfo;
            // A null pluginInfo or platform leaves the uid or the plugin service null. Queries
            // then fail with a FileShareServiceException because no result comes back.
            _pluginUid = _pluginInfo?.PluginUid;
            _pluginService = platform?.Services.GetService<IPluginsService>();
        }

        public IEnumerable<UserInfoSMB> GetAvailableUsersSMB(string nodeId)
        {
            var metadata = CreateMetadata(_sessionContext);
            // CachedOrExecute lets the plugin answer from a cached result; the node id is the only
            // command argument.
            var parameters = CommandParameters.Create(CommandExecutionType.CachedOrExecute, metadata, nodeId);

            // The plugin returns a DtoList, and GetItems pulls the typed items out before they are
            // mapped to the API model.
            var results = ExecuteAndGetResult<DtoList<DtoUserInfoSMB>>(nameof(GetAvailableUsersSMB), parameters).GetItems<DtoUserInfoSMB>();
            return _mapper.Map<IEnumerable<UserInfoSMB>>(results);
        }

        public FileShareDefaults GetFileSharesDefaults(string nodeId)
        {
            var metadata = CreateMetadata(_sessionContext);
            var parameters = CommandParameters.Create(CommandExecutionType.CachedOrExecute, metadata, nodeId);

            var results = ExecuteAndGetResult<DtoFileShareDefaults>(nameof(GetFileSharesDefaults), parameters);
            return _mapper.Map<FileShareDefaults>(results);
        }

        public IEnumerable<FileShareInfo> GetFileShares(string nodeId)
        {
            var metadata = CreateMetadata(_sessionContext);
            var parameters = CommandParameters.Create(CommandExecutionType.CachedOrExecute, metadata, nodeId);

            var results = ExecuteAndGetResult<DtoList<DtoFileShareInfo>>(nameof(GetFileShares), parameters).GetItems<DtoFileShareInfo>();
            return _mapper.Map<IEnumerable<FileShareInfo>>(results);
        }

        public FileShareInfoSMB GetFileShareSMB(string nodeId, string shareId)
        {
            var metadata = CreateMetadata(_sessionContext);
            // Node id and share id are passed in this order as the command arguments.
            var parameters = CommandParameters.Create(CommandExecutionType.CachedOrExecute, metadata, nodeId, shareId);

            var results = ExecuteAndGetResult<DtoFileShareInfoSMB>(nameof(GetFileShareSMB), parameters);
            return _mapper.Map<FileShareInfoSMB>(results);
        }

        public FileShareInfoNFS GetFileShareNFS(string nodeId, string shareId)
        {
            var metadata = CreateMetadata(_sessionContext);
            var parameters = CommandParameters.Create(CommandExecutionType.CachedOrExecute, metadata, nodeId, shareId);

            var results = ExecuteAndGetResult<DtoFileShareInfoNFS>(nameof(GetFileShareNFS), parameters);
            return _mapper.Map<FileShareInfoNFS>(results);
        }

        public AsyncOperationResult CreateFileShareSMB(FileShareCreateParamsSMB pars)
        {
            // The node id goes into EntityId and the share name into EntityName, so the task
            // created for this command is labelled with the share it acts on.
            var entity = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = pars.NodeId,
                EntityTypeInfo = VSACommandEntityType.FileShare,
                EntityName = pars.FileShareName
            };

            var metadata = CreateMetadata(_sessionContext, actionTypeKey: "CREATE_SMB_FILE_SHARE", entity: entity);
            // ShowIndicatorAndCreateTask makes the call a tracked task; the SMB create model is
            // mapped to its DTO before sending.
            var parameters = CommandParameters.Create(CommandExecutionType.Execute, LanroLia.Common.Task.TaskType.ShowIndicatorAndCreateTask, metadata, _mapper.Map<DtoFileShareCreateParamsSMB>(pars));
            return ExecuteAsTask(nameof(CreateFileShareSMB), parameters);

        }

        public AsyncOperationResult CreateFileShareNFS(FileShareCreateParamsNFS pars)
        {
            var entity = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = pars.NodeId,
                EntityTypeInfo = VSACommandEntityType.FileShare,
                EntityName = pars.FileShareName
            };

            var metadata = CreateMetadata(_sessionContext, actionTypeKey: "CREATE_NFS_FILE_SHARE", entity: entity);
            var parameters = CommandParameters.Create(CommandExecutionType.Execute, LanroLia.Common.Task.TaskType.ShowIndicatorAndCreateTask, metadata, _mapper.Map<DtoFileShareCreateParamsNFS>(pars));
            return ExecuteAsTask(nameof(CreateFileShareNFS), parameters);
        }

        public AsyncOperationResult UpdateFileShareSMB(FileShareUpdateParamsSMB pars)
        {
            var entity = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = pars.NodeId,
                EntityTypeInfo = VSACommandEntityType.FileShare,
                EntityName = pars.FileShareName
            };

            var metadata = CreateMetadata(_sessionContext, actionTypeKey: "EDIT_SMB_FILE_SHARE", entity: entity);
            var parameters = CommandParameters.Create(CommandExecutionType.Execute, LanroLia.Common.Task.TaskType.ShowIndicatorAndCreateTask, metadata, _mapper.Map<DtoFileShareUpdateParamsSMB>(pars));
            return ExecuteAsTask(nameof(UpdateFileShareSMB), parameters);
        }

        public AsyncOperationResult UpdateFileShareNFS(FileShareUpdateParamsNFS pars)
        {
            var entity = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = pars.NodeId,
                EntityTypeInfo = VSACommandEntityType.FileShare,
                EntityName = pars.FileShareName
            };

            var metadata = CreateMetadata(_sessionContext, actionTypeKey: "EDIT_NFS_FILE_SHARE", entity: entity);
            var parameters = CommandParameters.Create(CommandExecutionType.Execute, LanroLia.Common.Task.TaskType.ShowIndicatorAndCreateTask, metadata, _mapper.Map<DtoFileShareUpdateParamsNFS>(pars));
            return ExecuteAsTask(nameof(UpdateFileShareNFS), parameters);
        }

        public AsyncOperationResult RemoveFileShare(FileShareDeleteParams pars)
        {
            // Any type other than SMB is treated as NFS, both for the action key and for the name
            // lookup. For example, FileShareType.SMB gives DELETE_SMB_FILE_SHARE and a
            // GetFileShareSMB lookup.
            var actionTypeKey = pars.FileShareType == FileShareType.SMB ? "DELETE_SMB_FILE_SHARE" : "DELETE_NFS_FILE_SHARE";
            var fileShareName = string.Empty;
            // The share name is only needed to label the task metadata. A lookup that throws, such
            // as for a share that no longer resolves, leaves the name empty, and the removal still
            // runs.
            try
            {
                fileShareName = pars.FileShareType == FileShareType.SMB ? GetFileShareSMB(pars.NodeId, pars.FileShareUid)?.FileShareName ?? string.Empty : GetFileShareNFS(pars.NodeId, pars.FileShareUid)?.FileShareName ?? string.Empty;
            }
            catch
            {
            }

            var entity = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = pars.NodeId,
                EntityTypeInfo = VSACommandEntityType.FileShare,
                EntityName = fileShareName
            };

            
            // The computed key gives SMB and NFS removals different action_type values.
            var metadata = CreateMetadata(_sessionContext, actionTypeKey: actionTypeKey, entity: entity);
            // The delete DTO is mapped from the request as given; only the metadata uses the
            // looked-up name.
            var parameters = CommandParameters.Create(CommandExecutionType.Execute, LanroLia.Common.Task.TaskType.ShowIndicatorAndCreateTask, metadata, _mapper.Map<DtoFileShareDeleteParams>(pars));
            return ExecuteAsTask(nameof(RemoveFileShare), parameters);
        }

        public AsyncOperationResult ReservateFileShare(FileShareReservationParams pars)
        {
            var metadata = CreateMetadata(_sessionContext);
            // Reservations use the default task type and empty metadata, unlike create, edit and
            // remove, so no action or entity attributes are attached.
            var parameters = CommandParameters.Create(CommandExecutionType.Execute, taskType: LanroLia.Common.Task.TaskType.Default, metadata, _mapper.Map<DtoFileShareReservationParams>(pars));
            return ExecuteAsTask(nameof(ReservateFileShare), parameters);
        }

        public bool HasFileShareReservationsSMB(string nodeId)
        {
            var metadata = CreateMetadata(_sessionContext);
            var parameters = CommandParameters.Create(CommandExecutionType.CachedOrExecute, metadata, nodeId);
            // The plugin command name differs from this method's name, so it is spelled out
            // instead of taken with nameof.
            var dto = ExecuteAndGetResult<DtoFileShareResult>("GetFileShareReservationsSMB", parameters);
            // The plugin answers Success when the node has reservations. Every other state gives false.
            return dto.State == DtoFileShareFinal.Success;
        }

        public bool HasFileShareReservationsNFS(string nodeId)
        {
            var metadata = CreateMetadata(_sessionContext);
            var parameters = CommandParameters.Create(CommandExecutionType.CachedOrExecute, metadata, nodeId);
            var dto = ExecuteAndGetResult<DtoFileShareResult>("GetFileShareReservationsNFS", parameters);
            return dto.State == DtoFileShareFinal.Success;
        }
        public AsyncOperationResult RemoveFileShareReservation(FileShareReservationDeleteParams pars)
        {
            var metadata = CreateMetadata(_sessionContext);
            var parameters = CommandParameters.Create(CommandExecutionType.Execute, taskType: LanroLia.Common.Task.TaskType.Default, metadata, _mapper.Map<DtoFileShareReservationDeleteParams>(pars));
            return ExecuteAsTask(nameof(RemoveFileShareReservation), parameters);
        }

        /// <summary>
        /// Builds metadata that names an action and its target entity. The action key fills
        /// action_type and, through VSACommandMetadataActionsInfo, type_info, and the entity type
        /// is stored by its property name key. Callers here leave returnReference false.
        /// </summary>
        private ICommandMetadata CreateMetadata(
            SessionContext sessionContext, 
            string actionTypeKey, 
            VSACommandMetadata.EntityDescriptor entity,
            bool returnReference = false)
                {
            var att = new Dictionary<string, string>
            {
                {"action_type", actionTypeKey },
                {"entity_id", entity.EntityId },
                {"entity_type_info", NamesManager.GetPropertyNameKey(entity.EntityTypeInfo) },
                {"entity_name", entity.EntityName },
                {"type_info", VSACommandMetadataActionsInfo.GetActionType(actionTypeKey) }
            };

            var t = LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.CommandMetadata.CreateMetadata(att, sessionContext, returnReference);


            return t;
        }

        /// <summary>
        /// Metadata with no attributes, used by queries and reservation commands that need only the
        /// session context.
        /// </summary>
        private ICommandMetadata CreateMetadata(SessionContext sessionContext)
        {
            var att = new Dictionary<string, string>();

            var t = LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.CommandMetadata.CreateMetadata(att, sessionContext);


            return t;
        }

        /// <summary>
        /// Runs a read command and returns the value of its operation result; a failed operation
        /// gives a FileShareServiceException with status 500 and the plugin's message.
        /// </summary>
        private T ExecuteAndGetResult<T>(string commandName, CommandParameters pars) where T : class
        {
            // With a null plugin service, result and operationResult are both null, so the method
            // throws with a null message.
            var result = _pluginService?.ExecuteCommand(_pluginUid, commandName, pars);
            var operationResult = result?.GetResult<LanroLia.Common.DTO.DtoOperationResult>();
            if (operationResult == null || !operationResult.IsSuccess())
            {
                throw new FileShareServiceException(500, operationResult?.Message ?? result?.ErrorMessage);
            }
            // The as cast yields null when the value is not a T, so the caller receives null
            // rather than an exception.
            return operationResult.Value as T;
        }

        private AsyncOperationResult ExecuteAsTask(string commandName, CommandParameters pars)
        {
            // Any exception from sending the command or building the result is rethrown as a
            // FileShareServiceException with status 500 and the original message; the original
            // exception is not attached.
            try
            {
                var result = _pluginService?.ExecuteCommand(_pluginUid, commandName, pars);
                return Adapters.Platform.CommandHelper.CreateOperationResult(result);
            }
            catch (Exception e)
            {
                throw new FileShareServiceException(500, e.Message);
            }
        }
    }
}
