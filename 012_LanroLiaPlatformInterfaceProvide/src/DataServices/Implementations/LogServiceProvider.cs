/*
 * Runs log operations for the local appliance by sending each request as a named command through
 * the base adapter. ZipAndSaveLogs works out the paths and arguments for a log collection script
 * and starts it as a task. GetSavedLogsByTaskId later reads that task's result and turns it into a
 * SaveZipLogsModel. Reading and writing log settings work the same way, and each command targets
 * the node that GetLocalNode finds among the storage nodes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Services;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using LanroLia.Utils;
using LanroLia.Common.Command;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
	class LogServiceProvider : DataServiceAdapterBase, ILogsServiceProvider
	{
		
		#region Initialization


		#region Constructors

		public LogServiceProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider,
			IHostManagementServiceProvider hostManagement, ITaskServiceProvider taskServiceProvider,
			IStorageNodesServiceProvider nodesServiceProvider)
			: base(sessionContext, pluginServiceProvider)
		{
			_hostManagement = hostManagement;
			_taskServiceProvider = taskServiceProvider;
			_nodesServiceProvider = nodesServiceProvider;
		}

		#endregion


		/// <summary>
		/// Set once in the constructor: host settings give the hostname for the archive name, tasks
		/// hold the finished results, and storage nodes identify the local appliance.
		/// </summary>
		private IHostManagementServiceProvider _hostManagement;
		private ITaskServiceProvider _taskServiceProvider;
		private IStorageNodesServiceProvider _nodesServiceProvider;

		#endregion


		#region Public methods

		private const string ExternalScriptFileName = "collect_logs.sh";

		public AsyncOperationResult ZipAndSaveLogs(bool IsHttps)
		{
            // Location is the full path of the loaded assembly file, so its directory is the
            // application folder that holds wwwroot and Scripts.
            var codeBase = Assembly.GetExecutingAssembly().Location;

			var currentAppDir = Path.GetDirectoryName(codeBase);
			var publicDir = Path.Combine(currentAppDir, "wwwroot");

			// Backslashes become forward slashes for the shell script, so an application folder of
			// C:\app gives C:/app/Scripts/collect_logs.sh.
			var externalScriptPath = Path.Combine(currentAppDir, "Scripts", ExternalScriptFileName).Replace('\\', '/');

			var logParentDir = Path.Combine(publicDir, LogCollectHelper.GetDownloadDirName()).Replace('\\', '/');

			// The network settings are read again on every call, so the archive name follows the
			// current hostname.
			var archiveFileName = LogCollectHelper.GetArchiveFileName( _hostManagement.GetNetworkSettings().Hostname );

			var scriptArgs = $"--all --output {logParentDir} --archiveName {archiveFileName}";

			var params1 = new DtoSaveZipLogsSettings
			{
                ApiPort = IsHttps ? VSAManagmentRestProvider.VSAManagerInterfaceProviderSettings.API_SSL_port : VSAManagmentRestProvider.VSAManagerInterfaceProviderSettings.API_port,
				IsHttps = IsHttps,
				DestinationZipLogsPath = publicDir,
				ExternalScriptPath = externalScriptPath,
				ExternalScriptArgs = scriptArgs,
				LogsZipFilePath = Path.Combine(logParentDir, archiveFileName).Replace('\\', '/')
			};

			// Returns the first storage node flagged IsLocal, or null when no node is; its id and
			// name label the command.
			var node = GetLocalNode();

			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityId = node.Id,
				EntityName = node.NodeName,
				EntityTypeInfo = VSACommandEntityType.Appliance
			};

			// The result from the base helper is returned unchanged, so the caller gets it as soon
			// as the command is submitted.
			return ExecuteUnreferencedTaskCommand("ZipAndSaveLogs", "ZIP_AND_SAVE_LOGS", entityDescriptor, params1);
		}

		/// <summary>
		/// With no task or no result it throws FileNotFoundException, and a nonzero StatusCode
		/// throws with the task's message. With status 0, a SaveZipLogsModel is returned as is, a
		/// DtoSaveZipLogs is mapped, and any other value type throws.
		/// </summary>
		public SaveZipLogsModel GetSavedLogsByTaskId(string taskId)
		{
			var task = _taskServiceProvider.GetTask(taskId);

			if (task?.Result != null)
			{
				var taskResult = task.Result.Value;

				if (task.Result.StatusCode == 0)
				{
					if (taskResult is SaveZipLogsModel logModel)
						return logModel;

					if (taskResult is DtoSaveZipLogs dtoLogModel)
						return VSAManagmentRestProvider._componentsModelMapper.Map<SaveZipLogsModel>(dtoLogModel);

					throw new Exception($"Incorrect value type. Expected: {typeof(SaveZipLogsModel)}," +
					                    $"but actual: {taskResult.GetType().Name}");
				}

				throw new Exception(task.Result.Message);
			}

			throw new FileNotFoundException($"DtoSaveZipLogs result not found at task with id '{taskId}'");
		}

		public LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.LogSettingsModel GetLogSettings()
		{
			var localNode = GetLocalNode();

			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityId = localNode.Id,
				EntityName = localNode.NodeName,
				EntityTypeInfo = VSACommandEntityType.Appliance
			};

			// This runs as a QUERY command, and the DtoLogSettings it returns is mapped to the web
			// model.
			var dtoLogSettings = ExecuteInternalReferencedCommand<DtoLogSettings>("GetLogsSettings", "GET_LOGS_SETTINGS",
				CommandExecutionType.QUERY, entityDescriptor);

			return VSAManagmentRestProvider._componentsModelMapper.Map<LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.LogSettingsModel>(dtoLogSettings);
		}

		public AsyncOperationResult SetLogSettings(LogSettingsParam logSettingsParam)
		{
			// LogLevel is cast to int, and rotation fields are copied only when RotateSetting is
			// supplied; otherwise LogRotateConfig stays unset.
			var dtoLogSettingsParam = new DtoLogSettings { LogLevel = (int)logSettingsParam.LogLevel };

			if (logSettingsParam.RotateSetting != null)
			{
				dtoLogSettingsParam.LogRotateConfig = new DtoLogRotateConfig
				{
					ArchiveAboveSize = logSettingsParam.RotateSetting.ArchiveAboveSize,
					ArchiveDateFormat = logSettingsParam.RotateSetting.ArchiveDateFormat,
					ArchiveFileName = logSettingsParam.RotateSetting.ArchiveFileName,
					ArchiveNumbering = logSettingsParam.RotateSetting.ArchiveNumbering,
					ArchiveOldFileOnStartup = logSettingsParam.RotateSetting.ArchiveOldFileOnStartup,
					MaxArchiveFiles = logSettingsParam.RotateSetting.MaxArchiveFiles
				};
			}

			var localNode = GetLocalNode();

			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityId = localNode.Id,
				EntityName = localNode.NodeName,
				EntityTypeInfo = VSACommandEntityType.Appliance
			};

			return ExecuteReferencedTaskCommand("SetLogsSettings", "SET_LOGS_SETTINGS", entityDescriptor, dtoLogSettingsParam);
		}

		private StorageNode GetLocalNode()
		{
			// Fetches the node list with an empty filter string and three false flags, then
			// filters it here.
			var nodesResult = _nodesServiceProvider.GetStorageNodes(string.Empty, false, false, false);
			return nodesResult.FirstOrDefault(p => p.IsLocal);
		}
		#endregion
	}
}
