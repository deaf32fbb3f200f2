/*
 * Connects the storage appliance to a vCenter plugin service over REST. It finds the datastore for
 * a virtual volume, creates VMFS datastores, rescans datastores, prepares the plugin for upgrade,
 * reports plugin status and reads or changes the plugin's default vCenter user. Long operations
 * are scheduled through a task service built on the platform task manager and return only a task
 * id. The real work runs in private command methods, which report numbered progress steps and turn
 * errors into failed operation results. Plugin settings come from the Integration:VCenter
 * configuration section; they are read lazily once and shared by all instances through a static
 * property. Requests go either to the configured plugin endpoint with /api/v1 paths or to an
 * appliance's own HTTPS address with /vcenter/plugin paths, and datastore calls forward the
 * vCenter UI session as headers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using LanroLia.Common;
using UserManagement.DTO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Extensions.Configuration;

using Newtonsoft.Json;

using NLog;

using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Task;
using LanroLia.Library.Utils;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Plugin;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.CoreServices;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Network;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware;
using LanroLia.Utils.Communication;

using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware
{
	/// <summary>
	/// vCenter plugin integration service
	/// </summary>
	internal class VCenterPluginService : IVCenterPluginService
	{
		/// <summary>
		/// Logger name shared by every log entry this class writes; the static Logger below is
		/// created with it.
		/// </summary>
		public const string VCENTER_PLUGIN_LOGGER_NAME = "vCenter.Plugin";

		private static readonly NLog.ILogger Logger = NLog.LogManager.GetLogger(VCENTER_PLUGIN_LOGGER_NAME);

		/// <summary>
		/// Paths relative to the configured plugin endpoint, used when the plugin is reached
		/// through PluginConfig.PluginEndpoint.
		/// </summary>
		private const string API_DATASTORES_FIND = "/api/v1/datastores/findDatastoreByVirtualDevice";
		private const string API_DATASTORES_CREATE_VMFS = "/api/v1/datastores/createVmfs";
		private const string API_PREPARE_FOR_UPGRADE = "/api/v1/prepareForUpgrade";
		private const string API_ENVIRONMENT_CHANGED = "/api/v1/environmentChanged";
		private const string API_PLUGIN_ROOT = "/api/v1/";
		private const string API_DEFAULT_USER = "/api/v1/defaultVCenterUser";
		private const string API_PLUGIN_INFO = "/api/v1/pluginInfo";
		private const string API_DATASTORES_RESCAN = "/api/v1/datastores/rescan";

		/// <summary>
		/// The same plugin API exposed under /vcenter/plugin on an appliance's own HTTPS address,
		/// used when a call targets a specific appliance IP instead of the configured endpoint.
		/// </summary>
		private const string EXTERNAL_API_PLUGIN = "/vcenter/plugin";
		private const string EXTERNAL_API_PLUGIN_INFO = "/vcenter/plugin/api/v1/pluginInfo";
		private const string EXTERNAL_API_PLUGIN_DATASTORE_FIND = "/vcenter/plugin/api/v1/datastores/findDatastoreByVirtualDevice";
		private const string EXTERNAL_API_PLUGIN_CREATE_VMFS = "/vcenter/plugin/api/v1/datastores/createVmfs";

		/// <summary>
		/// Configuration is read on the first access to PluginConfig and then shared by every
		/// instance. With Lazy's default thread-safe mode, ReadPluginConfiguration runs only once
		/// even if several threads access it first at the same time. A read problem gives a
		/// configuration with PluginEnabled false instead of an exception.
		/// </summary>
		private static readonly Lazy<PluginConfiguration> _pluginConfigInstance =
			new Lazy<PluginConfiguration>(() => ReadPluginConfiguration());

		public static PluginConfiguration PluginConfig => _pluginConfigInstance.Value;

		/// <summary>
		/// Caller identity taken from the optional session context, or null when none was given.
		/// Each scheduled task wraps it in a new SessionContext for its command metadata.
		/// </summary>
		public readonly IUserIdentity User;

		private readonly IVirtualVolumesProvider _virtualVolumesService;
		private readonly ITaskService _taskService;
		private readonly IStorageNodesServiceProvider _storageNodesService;
		private readonly INodeNetworkServiceProvider _nodeNetworkService;
		private readonly IVSAHostManagementServiceProvider _vsaHostManagement;

		public VCenterPluginService(IPlatform platform, IVirtualVolumesProvider virtualVolumesService,
			IStorageNodesServiceProvider storageNodesService, INodeNetworkServiceProvider nodeNetworkService,
			IVSAHostManagementServiceProvider vsaHostManagement, SessionContext sessionContext = null)
		{
			User = sessionContext?.User;

			// Every public async method schedules its work through this task service and returns
			// the resulting task id.
			var taskManager = platform.GetTaskManager();
			_taskService = new TaskService(taskManager);
			_virtualVolumesService = virtualVolumesService;
			_storageNodesService = storageNodesService;
			_nodeNetworkService = nodeNetworkService;
			_vsaHostManagement = vsaHostManagement;
		}

		/// <inheritdoc/>
		public DatastoreModel CheckDiskAssociatedVmfsStorage(string nodeId, string volumeId, PluginUISession session)
		{
			// Stays null on every failure path, so callers cannot tell "not found", a lookup error
			// and an invalid plugin response apart.
			DatastoreModel resultModel = null;

			Logger.Info($"Lookup VMFS datastore associated with virtual volume [ID:'{volumeId}', NodeID:'{nodeId}']");
			try
			{
				// Matches the volume on the given node by exact id; a null volume list is treated
				// like a missing volume.
				var volume = _virtualVolumesService.GetVirtualVolumes(nodeId)?.FirstOrDefault(volume => volume.Id == volumeId);
				if (volume == null) 
				{
					Logger.Warn($"Virtual volume '{volumeId}' not found!");
					return resultModel;
				}

				Logger.Info($"Virtual volume '{volumeId}' has been found. " +
							$"[SerialId:'{volume.SerialId}', IscsiTarget:'{volume.IscsiLun}']");

				// Only the first node returned is used. Its Up management adapter with IPv4
				// settings decides which endpoint is called below.
				StorageNode storageNode = _storageNodesService
					.GetStorageNodes(nodeId, true, true, true)?.FirstOrDefault();

				string applianceAddress = null;
				if (storageNode != null)
				{
					applianceAddress = storageNode
						?.NetworkAdapters?.Where(adapter =>
							adapter.Role == NetworkAdapterRoleType.Management &&
							adapter.Status == NetworkAdapterStatus.Up &&
							adapter.IPv4Properties != null)
						?.Select(t => t.IpAddress)
						?.FirstOrDefault();
					if (applianceAddress != null)
					{
						Logger.Info($"Found available network interface '{applianceAddress}' " +
									$"with role 'Management' from node '{nodeId}'");
					}
				}

				string endpoint;
				string apiMethod;
				if (applianceAddress != null)
				{
					endpoint = $"https://{applianceAddress}";
					apiMethod = EXTERNAL_API_PLUGIN_DATASTORE_FIND;
				}
				else
				{
					endpoint = PluginConfig.PluginEndpoint;
					apiMethod = API_DATASTORES_FIND;
				}

				// The plugin looks the datastore up by device serial and iSCSI target. The UI
				// session's gateway URL and session id go along as headers so that the plugin
				// works within that vCenter session.
				resultModel = RestClient.POST<DatastoreModel>(endpoint, apiMethod,
					new VirtualDeviceModel
					{
						DeviceSerial = volume.SerialId,
						TargetIqn = volume.IscsiLun
					},
					new NameValueCollection
					{
						{ "vmware-api-gateway-url", session.endpoint},
						{ "vmware-api-session-id", session.sessionID}
					}
				);

				if (resultModel == null)
				{
					Logger.Info($"No datastore found associated with virtual volume [ID:'{volumeId}', NodeID:'{nodeId}']");
				}
			}
			catch (JsonSerializationException ex)
			{
				// A body that cannot be deserialized into DatastoreModel ends up here; it is only
				// logged, and the result stays null.
				Logger.Info($"Invalid response from vCenter plugin '{PluginConfig.PluginEndpoint}'. " +
							$"Error ('{ex?.Message ?? "unknown"}')");
			}
			catch (Exception ex)
			{
				// Any other error, such as an HTTP failure, is logged at Info level and swallowed,
				// so the method still returns null.
				Logger.Info($"Failed to find associated datastore '{PluginConfig.PluginEndpoint}'. " +
				            $"Error ('{ex.Message ?? "unknown"}') ");
			}

			return resultModel;
		}

		/// <inheritdoc/>
		public AsyncOperationResult CheckDiskAssociatedVmfsStorageAsync(VirtualVolume virtualVolume)
		{
			// The metadata names the virtual disk the task works on, so the task is listed against
			// that disk.
			var vsaCommandMetadata = CommandMetadata.CreateMetadata(new SessionContext(User),
				"CHECK_DISK_ASSOCIATED_VMFS_STORAGE",
				new VSACommandMetadata.EntityDescriptor
				{
					EntityId = virtualVolume.Id,
					EntityName = virtualVolume.VolumeName,
					EntityTypeInfo = VSACommandEntityType.VirtualDisk
				});
			// The lookup runs inside the task, and its DatastoreModel, which may be null, becomes
			// the completed result; the caller gets only the task id.
			CommandResponse commandResponse = _taskService.ExecuteTask(
				context => CommandResponse.CreateCompleteResponse(CheckDiskAssociatedVmfsStorage(null, virtualVolume.Id, null)),
				"CheckDiskAssociatedVmfsStorage",
				CommandParameters.Create(vsaCommandMetadata));
			return new AsyncOperationResult(commandResponse.TaskId);
		}

		/// <inheritdoc/>
		public AsyncOperationResult CreateVmfsDatastore(string virtualDiskTaskId, DatastoreCreateParams datastoreParams)
		{
			Logger.Info("+++ Create datastore");

			// The datastore name fills both entity id and entity name, because no datastore id
			// exists when the task is scheduled.
			var vsaCommandMetadata = CommandMetadata.CreateMetadata(new SessionContext(User),
				"CREATE_DATASTORE_VMFS",
				new VSACommandMetadata.EntityDescriptor
				{
					EntityId = datastoreParams.Name,
					EntityName = datastoreParams.Name,
					EntityTypeInfo = VSACommandEntityType.Datastore
				});
			// Runs as an async VmfsDatastoreCreate task. The caller gets the task id at once and
			// follows the outcome through the task, whose result is the CommandResponse built by
			// CreateVmfsDatastoreCommand.
			CommandResponse commandResponse = _taskService.ExecuteTask(
				context => CreateVmfsDatastoreCommand(context, virtualDiskTaskId, datastoreParams),
				"CreateDatastore",
				CommandParameters.Create(CommandExecutionType.Async, TaskType.VmfsDatastoreCreate, vsaCommandMetadata));
			return new AsyncOperationResult(commandResponse.TaskId);
		}

		/// <inheritdoc/>
		public AsyncOperationResult CreateVmfsDatastore(string virtualDiskTaskId, string nodeId, string virtualVolumeName,
			DatastoreCreateParams datastoreParams)
		{
			Logger.Info("+++ Create datastore");

			var vsaCommandMetadata = CommandMetadata.CreateMetadata(new SessionContext(User),
				"CREATE_DATASTORE_VMFS",
				new VSACommandMetadata.EntityDescriptor
				{
					EntityId = datastoreParams.Name,
					EntityName = datastoreParams.Name,
					EntityTypeInfo = VSACommandEntityType.Datastore
				});
			// Scheduled like the overload above, except that the command first fills in a
			// single-node list from nodeId and the datastore name from virtualVolumeName when
			// these are missing.
			CommandResponse commandResponse = _taskService.ExecuteTask(
				context => CreateVmfsDatastoreCommand(context, virtualDiskTaskId, nodeId, virtualVolumeName, datastoreParams),
				"CreateDatastore",
				CommandParameters.Create(CommandExecutionType.Async, TaskType.VmfsDatastoreCreate, vsaCommandMetadata));
			return new AsyncOperationResult(commandResponse.TaskId);
		}

		/// <inheritdoc/>
		public AsyncOperationResult PreparePluginForUpgrade(uint waitSecForPluginReady)
		{
			// The upgrade is tracked as an appliance-level task with an empty entity id and name.
			var vsaCommandMetadata = CommandMetadata.CreateMetadata(new SessionContext(User),
				"StartvCenterPluginUpgrade",
				new VSACommandMetadata.EntityDescriptor
				{
					EntityId = string.Empty,
					EntityName = string.Empty,
					EntityTypeInfo = VSACommandEntityType.Appliance
				});
			// Created from metadata only, without the async execution type and task type that the
			// datastore tasks pass. Its command polls the plugin until the plugin reports the
			// waiting-for-upgrade state or the wait runs out.
			CommandResponse commandResponse = _taskService.ExecuteTask(
				context => PreparePluginForUpgradeCommand(context, waitSecForPluginReady),
				"PreparePluginForUpgrade",
				CommandParameters.Create(vsaCommandMetadata));
			return new AsyncOperationResult(commandResponse.TaskId);
		}

		/// <inheritdoc/>
		public void NotifyApplianceChangesAsync(string changesTaskId, ApplianceChangesModel changes)
		{
			// When the plugin is disabled in configuration, nothing is started and no notification
			// is sent.
			if (!PluginConfig.PluginEnabled)
			{
				return;
			}

			// Fire-and-forget: a plain Task is started and never awaited, so the caller returns at
			// once and the boolean result shows up only in the logs. Exceptions inside are caught
			// and turned into false.
			new Task<bool>(() =>
			{
				Logger.Info("[Plugin] Notified about appliance changes");

				try
				{
					if (changes == null)
					{
						Logger.Warn($"No appliance changes specified. Notification has not been sent to plugin");
						return false;
					}

					// Blocks this background thread until the appliance change task ends, so the
					// plugin hears only about changes that were applied.
					IAsyncTask task = _taskService.GetTask(changesTaskId);
					task.WaitForComplete();
					// There are two gates. The task must have run to completion, and its result
					// must report completion; a task that ended without an exception but with a
					// failed result still stops the notification.
					if (task.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
					{
						Logger.Warn($"VSA appliance changes task failed. Error('{task.Result.ErrorMessage}'). " +
									"Notification has not been sent to plugin");
						return false;
					}

					if (!task.Result.IsCompleted())
					{
						Logger.Warn($"VSA appliance changes task failed. Error('{task.Result.ErrorMessage}'). " +
						            "Notification has not been sent to plugin");
						return false;
					}

					// When the management interface did not change, the log shows false in place
					// of an address.
					Logger.Info($"Notify plugin about the environment changes " +
								$"[ManagmentInterface:'{(changes.ManagementInterfaceChanged ? changes.ManagementInterface : (object) false)}', " +
								$"ApplianceName:'{changes.ApplianceNameChanged}', TimeZone:'{changes.TimeZoneChanged}']");

					ApplianceChangesModel postData = changes;
					string serviceEndpoint = PluginConfig.PluginEndpoint;
					string api = API_ENVIRONMENT_CHANGED;
					// The whole changes model is posted as it is to the configured plugin
					// endpoint's environment-changed API.
					RestClient.POST(serviceEndpoint, api, postData);

					return true;
				}
				catch (Exception e)
				{
					Logger.Error($"Failed to notify plugin about the environment changes. Error ('{e.Message}')");

					return false;
				}
			}).Start();
		}

		/// <summary>
		/// Body of the VMFS datastore creation task. In order, it checks the license, waits for the
		/// virtual disk task, finds the new volume on each node, builds one iSCSI data path per
		/// non-witness volume instance, asks the plugin at an appliance management address to
		/// create the datastore, and tracks the plugin's remote task. Progress steps 1 to 4 mark
		/// these stages and 99 marks success. Every exit returns a completed CommandResponse whose
		/// operation result holds either the value or a localized failure.
		/// </summary>
		private CommandResponse CreateVmfsDatastoreCommand(ICommandExecutionContext executionContext, string virtualDiskTaskId,
			DatastoreCreateParams datastoreParams)
		{
			try
			{
				Logger.Info("VMFS datastore task started");

				// The progress reporter may be null, so every report below is null-conditional.
				var progress = executionContext.TaskProgress;
				progress?.Report(new CommandProgress(step:1));

				// Validate license
				StorageNodeLicense licInfo = _vsaHostManagement.GetLicenseInfo();
				// Missing license data is reported with the same not-licensed message as a license
				// without the vCenter plugin flag.
				if (licInfo?.Flags == null)
				{
					Logger.Error("Failed to create datastore: Validate license failed - license/flags are null.");
					return CommandResponse.CreateCompleteResponse(
						DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG,
							Localization.GetString(Localization.MsgID.WMFS_FUNCTIONALITY_IS_NOT_LICENSED))));
				}

				if (!licInfo.Flags.VcenterPluginAllowed)
				{
					Logger.Error("Failed to create datastore: Functionality is not licensed.");
					return CommandResponse.CreateCompleteResponse(
						DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG,
							Localization.GetString(Localization.MsgID.WMFS_FUNCTIONALITY_IS_NOT_LICENSED))));
				}

				// If a disk creation task matches the id, it is awaited so that the datastore is
				// built only on a LUN that was created. If none matches, creation goes on with a
				// warning and relies on the volume lookup below.
				IAsyncTask createLunTask = _taskService.GetTask(virtualDiskTaskId);
				if (createLunTask != null)
				{
					Logger.Info($"Waiting for the virtual disk creation task '{virtualDiskTaskId}' completed ...");
					createLunTask.WaitForComplete();
					if (createLunTask.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
					{
						Logger.Error("Failed to create datastore as the LUN was not created. " +
						             $"Error ('{createLunTask.Result?.ErrorMessage}')");
						return CommandResponse.CreateCompleteResponse(
							DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG,
								Localization.GetString(Localization.MsgID.WMFS_TARGET_VVOL_NOT_CREATED))));
					}
				}
				else
				{
					Logger.Warn($"No the virtual disk creation task found with id '{virtualDiskTaskId}'");
				}

				// Logs each configured node id with its volume id.
				Logger.Info($"Lookup virtual volume '{datastoreParams.Name}' from configured nodes " +
				            $"[{string.Join(',', datastoreParams.Nodes.AsEnumerable().Select(t => $"id:'{t.NodeId}', volume:'{t.VolumeId}'"))}]");

				progress?.Report(new CommandProgress(step:2));

				// A ConcurrentBag is used because Parallel.ForEach adds found volumes from several
				// threads at once.
				var volumeInstances = new ConcurrentBag<VirtualVolume>();

				// Each node is polled on its own: up to 15 tries, each after a 10 second pause, so
				// a node whose volume never appears takes 150 seconds. The volume is matched by
				// name, not by id, and at most one instance per node is added.
				Parallel.ForEach(datastoreParams.Nodes, nodeParam =>
				{
					int attemptNumber = 15;
					do
					{
						// The pause also comes before the first lookup, which gives the new volume
						// time to appear on the node.
						Thread.Sleep(TimeSpan.FromSeconds(10));
						var volume = _virtualVolumesService.GetVirtualVolumes(nodeParam.NodeId, false)
							.Where(vlm => vlm.Name == datastoreParams.Name).FirstOrDefault();
						if (volume != null)
						{
							volumeInstances.Add(volume);
							break;
						}
					} while (--attemptNumber > 0);
				});

				// Creation fails here only if no node at all reported the volume; a partial set
				// goes on with a warning. Example: 2 nodes configured and the volume seen on 1
				// gives a warning and one instance to build paths from.
				if (volumeInstances == null || volumeInstances.IsEmpty)
				{
					Logger.Error($"Failed to create datastore as the target virtual volume was not found [VolumeName:'{datastoreParams.Name}'].");
					return CommandResponse.CreateCompleteResponse(
						DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG,
							Localization.GetString(Localization.MsgID.WMFS_DCF_TARGET_VVOL_NOT_FOUND, datastoreParams.Name))));
				}

				if (volumeInstances.Count != datastoreParams.Nodes.Length)
				{
					Logger.Warn($"Configured '{datastoreParams.Nodes.Length}' nodes but volume found on #'{volumeInstances.Count}' nodes only");
				}
				else
				{
					Logger.Info($"Found #'{volumeInstances.Count}' volume(s)");
				}

				// endpoint starts as the configured plugin endpoint. Below, it is replaced by the
				// first collected management address before the request is sent, and the remote
				// task is then tracked there.
				VCenterPluginRemoteTaskModel remoteTask = null;
				string endpoint = PluginConfig.PluginEndpoint;
				// Collects management IPs from all processed nodes; only the first one is used as
				// the target of the create request.
				var availableManagementInterfaces = new List<string>();
				try
				{
					List<VirtualDeviceModel> pathList = new List<VirtualDeviceModel>(2);
					progress?.Report(new CommandProgress(step:3));

					Logger.Info($"Build DATA path for volume '{datastoreParams.Name}'.");

					foreach (var volumeInstance in volumeInstances)
					{
						// HaNodeType is a flag set. An instance that carries the Witness flag adds
						// no data path and no management address.
						if ((volumeInstance.HaNodeType & MiverelHaNodeTypeModel.Witness) == MiverelHaNodeTypeModel.Witness)
						{
							Logger.Info($"Volume instance '{volumeInstance.IscsiLun}' has been ignored because its from 'witness'");
							continue;
						}

						var node = _storageNodesService.GetStorageNodes(volumeInstance.NodeId, true, true, true)?.FirstOrDefault();
						
						// Every Up adapter with IPv4 settings on the node, of any role; a data IP
						// must be among these.
						var anyInterface = node?.NetworkAdapters?.Where(adapter =>
								adapter.Status == NetworkAdapterStatus.Up && adapter.IPv4Properties != null)?.Select(adapter => adapter.IpAddress);
						
						Logger.Info("Lookup available network interfaces with role 'Management' from node " +
									$"'{volumeInstance.NodeId} | {volumeInstance.NodeName}'");

						// The node's management addresses. They are collected as request targets
						// and excluded from the data paths.
						IEnumerable<string> mnInterface = node?.NetworkAdapters?.Where(adapter =>
							adapter.Role == NetworkAdapterRoleType.Management &&
							adapter.Status == NetworkAdapterStatus.Up &&
							adapter.IPv4Properties != null)?.Select((adapter) => adapter.IpAddress);

						if (mnInterface != null && mnInterface.Count() >= 0)
						{
							Logger.Info($"Found #'{mnInterface.Count()}' available network interface(s) " +
							            $"with role 'Management' from node '{node.Id}' " +
							            $"[{string.Join(',', mnInterface)}]");
							availableManagementInterfaces.AddRange(mnInterface);
						}
						else
						{
							throw new VCenterPluginException(Localization.GetString(Localization.MsgID.WMFS_NO_MAN_INTERFACE_P1_S, node.Id));
						}

						IEnumerable<string> dataInterfaces = null;

						// Inter-appliance communication interface(s) only (exlude management iterface even if it presents:)
						if (volumeInstance.FailoverType == FailoverStrategyType.NodeMajority)
						{
							// 'Sync' | 'Heartbeat'
							// 'iSCSI'
							Logger.Info($"Lookup available network interfaces with role 'SYNC | ISCSI' from node " +
										$"'{volumeInstance.NodeId} | {volumeInstance.NodeName}'");
							dataInterfaces = volumeInstance.Interfaces?.Where(i =>
								(
									(i.Type == SyncInterfaceType.SYNC || i.Type == SyncInterfaceType.ISCSI) &&
									(
										anyInterface.Contains(i.Ip) && !mnInterface.Contains(i.Ip)
									)
								))?.Select(i => i.Ip);
						}
						else
						{
							// 'Heartbeat', 'iSCSI only'
							// 'iSCSI'
							Logger.Info($"Lookup available network interfaces with role 'HEARTBEAT | ISCSI' from node " +
										$"'{volumeInstance.NodeId} | {volumeInstance.NodeName}'");
							// Other failover types use the HEARTBEAT and iSCSI interfaces, under
							// the same rules about Up adapters and management addresses.
							dataInterfaces = volumeInstance.Interfaces?.Where(i =>
								(
									(i.Type == SyncInterfaceType.HEARTBEAT || i.Type == SyncInterfaceType.ISCSI) &&
									(
										anyInterface.Contains(i.Ip) && !mnInterface.Contains(i.Ip)
									)
								))?.Select(i => i.Ip);
						}
						
						// 'ISCSI'
						if (dataInterfaces == null || dataInterfaces.Count() == 0)
						{
							// Fallback when the volume lists no usable interface: the node's Up,
							// IPv4, statically addressed adapters with the iSCSI role.
							Logger.Info($"Alternative lookup of default network interfaces with role 'ISCSI' from node " +
										$"'{volumeInstance.NodeId} | {volumeInstance.NodeName}'");
							dataInterfaces = node?.NetworkAdapters?.Where(adapter =>
								(
									adapter.Role == NetworkAdapterRoleType.ISCSI &&
									adapter.Status == NetworkAdapterStatus.Up &&
									adapter.IPv4Properties != null &&
									adapter.IsDhcpEnabled == false
								))?.Select(t => t.IpAddress);
						}

						// Each remaining instance becomes one path with its iSCSI target, its
						// device serial and all of its data addresses. If there is no address at
						// all, an exception is thrown, and the catch below turns it into a failure
						// that names the node.
						if (dataInterfaces != null && dataInterfaces.Count() > 0)
						{
							Logger.Info($"Found #'{dataInterfaces.Count()}' available network interface(s) from node '{node.Id}' " +
										$"[{string.Join(',', dataInterfaces)}]");

							pathList.Add(new VirtualDeviceModel
							{
								TargetIqn = volumeInstance.IscsiLun,
								DeviceSerial = volumeInstance.SerialId,
								IscsiAddress = dataInterfaces?.ToArray()
							});
						}
						else
						{
							throw new VCenterPluginException(Localization.GetString(Localization.MsgID.WMFS_NO_ISCSI_INTERFACE_P1_S, node.Id));
						}
					}

					Logger.Info($"Build DATA path completed. Total number of path '{pathList?.Count}'");

					// The datastore takes the volume name, the file system version comes from
					// FStype, and IsMPIO is passed through as given.
					var postData = new VmfsDatastoreCreateConfig
					{
						VolumeName = datastoreParams.Name,
						Version = datastoreParams.FStype,
						Devices = pathList?.ToArray(),
						IsMPIO = datastoreParams.IsMPIO,
						GenerateUniqueName = true
					};

					// The create request goes to an appliance's external plugin path rather than
					// to the configured endpoint.
					endpoint = "https://" + availableManagementInterfaces.FirstOrDefault();
					progress?.Report(new CommandProgress(step:4));

					NameValueCollection headerParams = new NameValueCollection
					{
						{ "vmware-api-gateway-url", datastoreParams.PluginSession.endpoint },
						{ "vmware-api-session-id", datastoreParams.PluginSession.sessionID }
					};
					Logger.Info($" ==> Send to '{endpoint}' req: ++{EXTERNAL_API_PLUGIN_CREATE_VMFS}" +
								$"{System.Environment.NewLine}content: {JsonConvert.SerializeObject(postData, Formatting.Indented)}" +
								$"{System.Environment.NewLine}header_params:{JsonConvert.SerializeObject(headerParams)}");

					// The response is the plugin's remote task handle; its Id is tracked below.
					remoteTask = RestClient.POST<VCenterPluginRemoteTaskModel>(
						endpoint,
						EXTERNAL_API_PLUGIN_CREATE_VMFS,
						postData,
						headerParams
					);

					Logger.Info($" <== Response: task_id ='{remoteTask?.Id}', name='{remoteTask?.Name}', state='{remoteTask?.State}'");
				}
				catch (VCenterPluginException e)
				{
					// Missing-interface errors carry a localized message, which is placed inside
					// the failure text shown to the user.
					Logger.Error($"VMFS datastore creation failed. Error ('{e.Message}')");
					return CommandResponse.CreateCompleteResponse(
						DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG, e.Message)));
				}
				catch (Exception e)
				{
					// Any other error in path building or in the request ends with the generic
					// creation-failed message.
					Logger.Error($"VMFS datastore creation failed. Error ('{e.Message}')");
					return CommandResponse.CreateCompleteResponse(
						DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED)));
				}

				// Tracks the remote task at the same endpoint the request was sent to and passes
				// the progress reporter along; this call holds the task's thread until it returns.
				TaskResultModel taskResult = new VCenterPluginRemoteTask(remoteTask.Id, endpoint).TrackTaskFinished(progress);
				if (taskResult == null)
				{
					Logger.Error($"VMFS datastore creation failed. Error('Unexpected result from the datastore creation task')");
					return CommandResponse.CreateCompleteResponse(
						DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED)));
				}

				// A plugin-side error is wrapped in the localized failure text when it carries a
				// message; otherwise the generic failure text is used.
				if (taskResult.Status == TaskResulStatustEnum.ErrorEnum)
				{
					var message = !string.IsNullOrEmpty(taskResult.ErrorMessage)
						? Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED_MSG, taskResult.ErrorMessage)
						: Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED);
					Logger.Error(message);
					return CommandResponse.CreateCompleteResponse(DtoOperationResult.Failed(message));
				}

				Logger.Info($"VMFS datastore creation task has been successfully completed. Result value " +
				            $"('{taskResult?.Value?.ToString() ?? "empty"}')");

				progress?.Report(new CommandProgress(step:99));
				// The value of the plugin's task becomes the result of the local task.
				return CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete(taskResult?.Value));
			}
			catch (Exception e)
			{
				// This outer catch covers the license, disk task and volume lookup stages, and it
				// also logs the stack trace.
				Logger.Error($"VMFS datastore creation failed. Error ('{e.Message}')");
				Logger.Error($"{e.StackTrace ?? ""}");
				return CommandResponse.CreateCompleteResponse(
					DtoOperationResult.Failed(Localization.GetString(Localization.MsgID.WMFS_DATASTORE_CREATION_FAILED)));
			}
		}

		private string LookupStorageNodeWithAvailableVCenterPlugin()
		{
			try
			{
				Logger.Info($"Lookup the storage node that has the vCenter plugin installed...");
				var storageNodes = _storageNodesService.GetStorageNodes(null, true, true, true);
				if (storageNodes == null || !storageNodes.Any())
				{
					Logger.Warn($"No storage nodes found");
					return null;
				}

				var availableNodeList = storageNodes?.SelectMany(node => node?.NetworkAdapters)?.Where(adapter =>
					    adapter.Role == NetworkAdapterRoleType.ISCSI &&
					    adapter.Status == NetworkAdapterStatus.Up &&
					    adapter.IPv4Properties != null &&
					    !adapter.IsDhcpEnabled
				    )?.Select(t => t.IpAddress)?.ToList();
				Logger.Warn($"Found '{availableNodeList?.Count ?? 0}' available nodes");

				if (availableNodeList != null)
				{
					Logger.Info($"Test if the vCenter plugin is installed on one of the found nodes");
					foreach (var availableNode in availableNodeList)
					{
						try
						{
							VCenterPluginInfo pluginInfo =
								RestClient.Get<VCenterPluginInfo>("https://" + availableNode, EXTERNAL_API_PLUGIN_INFO);
							if (pluginInfo != null && pluginInfo.Status == EVCenterPluginStatus.Installed)
							{
								Logger.Info("vCenter plugin is available via interface '" + availableNode + "'");
								return "https://" + availableNode;
							}
							else
							{
								Logger.Info($"vCenter plugin is unavailable via interface '{availableNode}'. " +
											$"Status of plugin '{pluginInfo?.Status}'");
							}
						}
						catch (Exception e)
						{
							Logger.Warn($"Attempt to check the status of vCenter plugin via interface '{availableNode}' failed." +
							            $"Error ('{e.Message}')");
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.Warn($"Failed to lookup storage node with available vCenter plugin." +
				            $"Error ('{e.Message}')");
			}

			return null;
		}

		/// <summary>
		/// Helper for the overload that names a node and a volume: it fills in missing parameters
		/// and delegates. It changes the caller's datastoreParams object in place.
		/// </summary>
		private CommandResponse CreateVmfsDatastoreCommand(ICommandExecutionContext executionContext, string virtualDiskTaskId,
			string nodeId, string virtualVolumeName, DatastoreCreateParams datastoreParams)
		{
			if (datastoreParams.Nodes == null)
			{
				Logger.Warn("### [VMFS datastore creation] No the nodes list data specified! Generate new list with single node '" + (nodeId ?? "undefined") + "'");
			}

			// A missing node list becomes one entry with only NodeId set. VolumeId stays unset
			// because the main command finds the volume by name.
			datastoreParams.Nodes = datastoreParams.Nodes ?? new DatastoreCreateNodeParams[] { new DatastoreCreateNodeParams() { NodeId = nodeId } };

			// The name defaults to the virtual volume name, because that name is what the volume
			// lookup matches.
			if (string.IsNullOrEmpty(datastoreParams.Name))
			{
				datastoreParams.Name = virtualVolumeName;
			}

			return CreateVmfsDatastoreCommand(executionContext, virtualDiskTaskId, datastoreParams);
		}

		/// <summary>
		/// Static because it uses only PluginConfig and the logger. It sends the prepare request to
		/// the configured endpoint, then polls the service root until the appliance state is
		/// WaitingForUpgrade or the wait runs out.
		/// </summary>
		private static CommandResponse PreparePluginForUpgradeCommand(ICommandExecutionContext executionContext, uint waitSecForPluginReady)
		{
			// A disabled plugin returns a completed result with a null value, with no request
			// sent.
			if (!PluginConfig.PluginEnabled)
			{
				Logger.Info("Skipping preparation for upgrade of vCenter plugin '" + PluginConfig.PluginEndpoint + "' because plugin is disabled");
				return CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete(null));
			}

			Logger.Info("Initiating vCenter plugin '" + PluginConfig.PluginEndpoint + "' preparation for upgrade");

			try
			{
				// If the prepare request fails, a failure is returned at once without polling.
				RestClient.POST(PluginConfig.PluginEndpoint, API_PREPARE_FOR_UPGRADE);
			}
			catch (Exception e)
			{
				Logger.Info($"Failed to initiate vCenter plugin '{PluginConfig.PluginEndpoint}' preparation for upgrade. " +
				            $"'Error ('{e?.Message ?? "unknown"}')");
				return CommandResponse.CreateFailResponseWithOperationResult(
					new Exception("Invalid response from vCenter plugin '" + PluginConfig.PluginEndpoint + "'"));
			}

			// Cancellation is checked before the loop, after each pause and after each poll. A
			// cancel throws OperationCanceledException out of the command.
			CancellationToken cancelToken = executionContext.CancelToken;
			cancelToken.ThrowIfCancellationRequested();

			DateTime startTime = DateTime.Now;

			Exception exception;

			do
			{
				// Polls every 500 ms. Example: waitSecForPluginReady 30 gives about 60 polls, or
				// fewer when requests are slow, because request time counts toward the wait.
				Thread.Sleep(500);
				cancelToken = executionContext.CancelToken;
				cancelToken.ThrowIfCancellationRequested();

				// Poll errors are ignored, so a plugin that is restarting or not answering only
				// keeps the loop going until the time limit.
				try
				{
					VCenterServiceRoot root = RestClient.Get<VCenterServiceRoot>(PluginConfig.PluginEndpoint, API_PLUGIN_ROOT);

					if (root?.Appliance != null &&
						root.Appliance.ApplianceState == ApplianceModel.ApplianceStateEnum.WaitingForUpgradeEnum)
					{
						Logger.Info("vCenter plugin '" + PluginConfig.PluginEndpoint + "' prepared for upgrade");
						return CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete(null));
					}
				}
				catch
				{
				}

				cancelToken = executionContext.CancelToken;
				cancelToken.ThrowIfCancellationRequested();

				DateTime currentTime = DateTime.Now;

				TimeSpan timeSpan = currentTime.Subtract(startTime);

				// With waitSecForPluginReady 0, this fails right after the first poll that does
				// not see the expected state.
				if (!(timeSpan.TotalSeconds < waitSecForPluginReady))
				{
					exception = new Exception("Plugin didn't change its state in time");
					Logger.Info($"Failed to prepare vCenter plugin '{PluginConfig.PluginEndpoint}' for upgrade. " +
								$"Error ('{exception.Message}')");
					return CommandResponse.CreateFailResponseWithOperationResult(exception);
				}
			} while (true);
		}

		/// <inheritdoc/>
		public DatastoreCreateValidationModel ValidateVmfsStorageCreationConditions(
			ValidateVMFSStorageNodeParams par)
		{
			// Node ids are used only for logging and for the empty check. An empty node list is
			// rejected before any node is contacted.
			var nodeIdList = par.Nodes.Select(n => n.NodeId);
			if (nodeIdList == null || !nodeIdList.Any())
				return new DatastoreCreateValidationModel
				{
					Status = EGetPrecreateDatastoreResult.NODES_NOT_SPECIFIED,
					ErrorMessage = "No storage node specified"
				};

			(string vcenterIP, string vcenterFQDN, string[] vcenterAltIp)? prevVCenterHost = null;

			if (par.HaFailoverStrategy != null)
			{
				Logger.Info($"Begin VMFS acceptance test for HA storage nodes '{string.Join(",", nodeIdList)}'");
			}
			else
			{
				Logger.Info($"Begin VMFS acceptance test for nodes '{string.Join(",", nodeIdList)}'");
			}

			// Nodes are checked in order, and the first failing node ends the run with its result;
			// later nodes are not checked.
			foreach (var node in par.Nodes)
			{
				// In HA mode only storage-type nodes need a plugin and data adapters; nodes with
				// other HA roles are skipped.
				if (par.HaFailoverStrategy != null)
				{
					if (node.HaType != EditStorageNodeType.Storage)
					{
						Logger.Info($"Skipping VMFS acceptance test for non-storage HA node '{node.NodeId}'.");
						continue;
					}
				}
				try
				{
					var result = DoValidateVmfsConditions(node, par.HaFailoverStrategy, out var vcenterHost);
					if (result.Status != EGetPrecreateDatastoreResult.SUCCESSFUL)
					{
						Logger.Error($"VMFS acceptance test fails for storage node '{node.NodeId}'. " +
									$"Error('{result?.ErrorMessage ?? "unknonw"}')");
						return result;
					}

					// The first node that passes sets the reference vCenter, and each later node
					// must point to the same vCenter.
					if (prevVCenterHost == null)
					{
						prevVCenterHost = vcenterHost;
					}
					else
					{
						if (prevVCenterHost?.vcenterIP != vcenterHost?.vcenterIP &&
							prevVCenterHost?.vcenterIP != vcenterHost?.vcenterFQDN)
						{
							var anyIpMatched = vcenterHost?.vcenterAltIp?.FirstOrDefault(ip => ip == prevVCenterHost?.vcenterIP);
							if (anyIpMatched == null)
							{
								Logger.Error($"Storage node '{node.NodeId}' has plugin installed on vCenter '{vcenterHost?.vcenterFQDN ?? vcenterHost?.vcenterIP}'. " +
											$"Preview nodes have plugin installed on vCenter '{prevVCenterHost?.vcenterFQDN ?? prevVCenterHost?.vcenterIP}'");
								Logger.Error($"VMFS acceptance test fails for storage node '{node.NodeId}'");
								return new DatastoreCreateValidationModel
								{
									Status = EGetPrecreateDatastoreResult.PLUGIN_INSTALLED_ON_DIFFERENT_VCENETERS,
									ErrorMessage = "Plugin installed on different vCenters"
								};
							}
						}

						// Only the reference's IP is compared with later hosts, so after this swap
						// later nodes are matched against the new reference's IP.
						if ((prevVCenterHost?.vcenterAltIp?.Length ?? 0) == 0 && (vcenterHost?.vcenterAltIp?.Length ?? 0) > 0)
						{
							// Replace prev vCenter under checking due to preview vCenter don't have an alternative address
							prevVCenterHost = vcenterHost;
						}
					}
				}
				catch (Exception e)
				{
					// An exception while checking one node becomes a FAILED result that names that
					// node.
					Logger.Error($"VMFS acceptance test fails for storage node '{node.NodeId}'. Error('{e.Message}')");
					return new DatastoreCreateValidationModel
					{
						Status = EGetPrecreateDatastoreResult.FAILED,
						ErrorMessage = $"Failed to validate VMFS storage conditions for appliance '{node.NodeId}'. " +
									$"Error ('{e.Message}')"
					};
				}
			}

			Logger.Info("VMFS acceptance test completed");
			// Returned as success. It is the same default model that DoValidateVmfsConditions
			// returns when all of its checks pass.
			return new DatastoreCreateValidationModel();
		}

		/// <summary>
		/// Checks one node. It must be registered, its plugin must report Installed, and it must
		/// have data adapters that are Up, have IPv4 settings and use static addressing. Each
		/// failed stage returns its own status. The vCenter address tuple is set only when every
		/// check passes and stays null on any failure.
		/// </summary>
		private DatastoreCreateValidationModel DoValidateVmfsConditions(StorageNodeValidationInfo validationInfo,
			FailoverStrategyType? haFailoverStrategy,
			out (string vcenterIP, string vcenterFQDN, string[] vcenterAltIp)? vCenterHost)
		{
			string applianceId = validationInfo.NodeId;

			Logger.Info("Validate conditions required to create VMFS Datastore " +
						$"[NodeID:'{applianceId}']");
			vCenterHost = null;

			string applianceName = null;
			try
			{
				StorageNode applianceReg = _storageNodesService.GetStorageNodes(applianceId, true, true, true)?.FirstOrDefault();
				if (applianceReg == null)
				{
					return new DatastoreCreateValidationModel
					{
						Status = EGetPrecreateDatastoreResult.NODES_NOT_SPECIFIED,
						ErrorMessage = $"Invalid storage node specified '{applianceId}'"
					};
				}

				applianceName = applianceReg.NodeName;
				Logger.Info($"Getting information about plugin from appliance '{applianceName}' " +
							$"[ip:'{applianceReg.Ip}', id:'{applianceId}']");

				// The local appliance reads its own configured plugin. Any other node is asked
				// over HTTPS at its registered IP, with one attempt by default.
				VCenterPluginIntegrationInfo pluginIntegrationInfo = applianceReg.IsLocal
					? GetPluginInfo()
					: TryGetExternalPluginInfo(applianceReg.Ip);

				if (pluginIntegrationInfo == null)
				{
					return new DatastoreCreateValidationModel
					{
						Status = EGetPrecreateDatastoreResult.PLUGIN_DISABLED,
						ErrorMessage = $"Plugin is disabled on appliance '{applianceName}'"
					};
				}

				// A node whose plugin gave no info, for example because every query attempt
				// failed, is reported as having no plugin installed.
				if (pluginIntegrationInfo.PluginInfo == null)
				{
					return new DatastoreCreateValidationModel
					{
						Status = EGetPrecreateDatastoreResult.PLUGIN_NOT_FOUND,
						ErrorMessage = $"Plugin is not installed on appliance '{applianceName}'"
					};
				}

				// Invalid credentials get the same VCENTER_UNAVAILABLE status as an unreachable
				// vCenter and differ only in the message. Any other status that is not Installed
				// maps to PLUGIN_DISABLED.
				if (pluginIntegrationInfo.PluginInfo.Status != EVCenterPluginStatus.Installed)
				{
					switch (pluginIntegrationInfo.PluginInfo.Status)
					{
						case EVCenterPluginStatus.VCenterUnavailable:
							return new DatastoreCreateValidationModel
							{
								Status = EGetPrecreateDatastoreResult.VCENTER_UNAVAILABLE,
								ErrorMessage = $"Plugin is installed on appliance '{applianceName}' but vCenter is not available"
							};
						case EVCenterPluginStatus.VCenterInvalidCreds:
							return new DatastoreCreateValidationModel
							{
								Status = EGetPrecreateDatastoreResult.VCENTER_UNAVAILABLE,
								ErrorMessage = $"Plugin is installed on appliance '{applianceName}' and vCenter is available but authentication failed"
							};
						default:
							return new DatastoreCreateValidationModel
							{
								Status = EGetPrecreateDatastoreResult.PLUGIN_DISABLED,
								ErrorMessage = $"Plugin is not installed on appliance '{applianceName}'"
							};
					}
				}

				Logger.Info($"Plugin is available on appliance '{applianceReg.NodeName}|{applianceReg.NodeName}'");

				Logger.Info($"Validate network adapters on appliance '{applianceId}'");

				IEnumerable<NetworkAdapter> networkAdapterList = null;
				// In HA mode with channels, candidates are non-management adapters whose Name
				// appears as a channel's NetworkAdapterId. They are limited to Heartbeat channels
				// under the Heartbeat strategy and to Sync channels under any other strategy.
				// Without HA data, iSCSI-role adapters are the candidates.
				if (haFailoverStrategy != null && validationInfo.HaCommunicationChannels != null)
				{
					networkAdapterList = applianceReg?.NetworkAdapters?.Where(adapter =>
						adapter.Role != NetworkAdapterRoleType.Management);

					Dictionary<string, HaChannelType> adapterToChannelType = new Dictionary<string, HaChannelType>();
					// A repeated NetworkAdapterId makes Dictionary.Add throw, and the catch below
					// turns that into a FAILED result.
					foreach (var ch in validationInfo.HaCommunicationChannels!)
					{
						adapterToChannelType.Add(ch.NetworkAdapterId, ch.Type);
					}

					networkAdapterList = networkAdapterList?.Where(adapt => adapterToChannelType.ContainsKey(adapt.Name));

					if (haFailoverStrategy == FailoverStrategyType.Heartbeat)
					{
						networkAdapterList = networkAdapterList?.Where(adapt => adapterToChannelType[adapt.Name] == HaChannelType.Heartbeat);
					}
					else
					{
						networkAdapterList = networkAdapterList?.Where(adapt => adapterToChannelType[adapt.Name] == HaChannelType.Sync);
					}
				}
				else
				{
					networkAdapterList = applianceReg?.NetworkAdapters?.Where(adapter =>
						adapter.Role == NetworkAdapterRoleType.ISCSI);
				}

				// The filters narrow the list one condition at a time, so the first condition that
				// fails decides the status: no adapters, none Up, none with IPv4, none static.
				// Example: two iSCSI adapters, both Up, one on DHCP and one static, pass with one
				// interface.
				if (networkAdapterList == null || !networkAdapterList.Any())
				{
					return new DatastoreCreateValidationModel
					{
						Status = EGetPrecreateDatastoreResult.NO_VALID_NET_INTERFACE,
						ErrorMessage = $"No network adapters, valid for storage data exchange, found on appliance '{applianceName}'"
					};
				}

				networkAdapterList = networkAdapterList.Where(adapt => adapt.Status == NetworkAdapterStatus.Up);
				if (networkAdapterList == null || !networkAdapterList.Any())
				{
					return new DatastoreCreateValidationModel
					{
						Status = EGetPrecreateDatastoreResult.NO_VALID_NET_INTERFACE,
						ErrorMessage = $"No valid network adapters is on-line on appliance '{applianceName}'"
					};
				}

				networkAdapterList = networkAdapterList.Where(inet => inet.IPv4Properties != null);
				if (networkAdapterList == null || !networkAdapterList.Any())
				{
					return new DatastoreCreateValidationModel
					{
						Status = EGetPrecreateDatastoreResult.NO_VALID_IPV4_INTERFACE,
						ErrorMessage = $"No valid network adapters are correctly configured on appliance '{applianceName}'. " +
									"No adapters have ipv4 configuration"
					};
				}

				networkAdapterList = networkAdapterList.Where(inet => !inet.IsDhcpEnabled);
				if (networkAdapterList == null || !networkAdapterList.Any())
				{
					return new DatastoreCreateValidationModel
					{
						Status = EGetPrecreateDatastoreResult.DHCP_INTERFACE,
						ErrorMessage = $"No valid network adapters are correctly configured on appliance '{applianceName}'. " +
									"No adapters have static configuration"
					};
				}

				Logger.Info($"Found #'{networkAdapterList.Count()}' valid interfaces " +
				            $"on appliance '{applianceId}' " +
							$"[interfaces: {string.Join(',', networkAdapterList?.Select(t => t.IpAddress))}]");


				// Host identity that the caller uses to check that all nodes share one vCenter.
				vCenterHost = (pluginIntegrationInfo.PluginInfo.VCenterIp, pluginIntegrationInfo.PluginInfo.VCenterFQDN,
								   pluginIntegrationInfo.PluginInfo.VCenterAltIP);

				return new DatastoreCreateValidationModel();
			}
			catch (Exception ex)
			{
				// Any error during the checks ends as FAILED, with the node name and the exception
				// message.
				Logger.Info($"Failed to validate all conditions required to create VMFS datastore " +
				            $"'[Appliance:'{applianceName??applianceId}']'. Error ('{ex?.Message ?? "unknown"}')");
				return new DatastoreCreateValidationModel
				{
					Status = EGetPrecreateDatastoreResult.FAILED,
					ErrorMessage = $"Failed to validate all conditions required to create VMFS datastore [Appliance:'{applianceName}']'. Error ('{ex?.Message ?? "unknown"}')"
				};
			}
		}

		/// <inheritdoc/>
		public VCenterUserResponse GetDefaultVCenterUser()
		{
			Logger.Info("Requesting plugin information about default vCenter user");

			// Reads the default user from the configured plugin endpoint. A REST error keeps its
			// HTTP status and gets a fixed explanation from GetErrorMessageFromStatusCode; other
			// errors map to 500 with the raw exception message.
			try
			{
				VCenterUser response =
					RestClient.Get<VCenterUser>(PluginConfig.PluginEndpoint, API_DEFAULT_USER);

				Logger.Info("Information about default vCenter user achieved successfully");

				return new VCenterUserResponse(HttpStatusCode.OK, response);
			}
			catch (RestApiException ex)
			{
				Logger.Error($"Failed to get plugin information about default vCenter user. " +
							$"Error: {ex.Message}, ErrorCode: {ex.ErrorCode}");
				var message = GetErrorMessageFromStatusCode(ex.ErrorCode);
				return new VCenterUserResponse(ex.ErrorCode, message);
			}
			catch (Exception e)
			{
				Logger.Error("Failed to get plugin information about default vCenter user. Error: " + e.Message);
				return new VCenterUserResponse(HttpStatusCode.InternalServerError, e.Message);
			}
		}
	
		/// <inheritdoc/>
		public VCenterPluginResponse ChangeDefaultVCenterUser(VCenterUser user)
		{
			Logger.Info("Changing plugin information about default vCenter user");

			// Uses the same error mapping as GetDefaultVCenterUser; success returns 200 with no
			// body.
			try
			{
				RestClient.PUT(PluginConfig.PluginEndpoint, API_DEFAULT_USER, user);
				
				Logger.Info("Information about default vCenter user changed successfully");

				return new VCenterPluginResponse(HttpStatusCode.OK);
			}
			catch (RestApiException ex)
			{
				Logger.Error($"Failed to change plugin information about default vCenter user. " +
							$"Error: {ex.Message}, ErrorCode: {ex.ErrorCode}");
				var message = GetErrorMessageFromStatusCode(ex.ErrorCode);
				return new VCenterPluginResponse(ex.ErrorCode, message);
			}
			catch (Exception e)
			{
				Logger.Error("Failed to change plugin information about default vCenter user. Error: " + e.Message);
				return new VCenterPluginResponse(HttpStatusCode.InternalServerError, e.Message);
			}
		}

		/// <inheritdoc/>
		public VCenterPluginIntegrationInfo GetPluginInfo(string nodeId = null)
		{
			// Only a null node id reaches the configured plugin lookup. Any non-null id returns
			// null, and a blank id is also logged as an error.
			if (nodeId != null)
			{
				if (nodeId.Trim().Length == 0)
				{
					Logger.Error($"Failed to get plugin information because of an 'empty' node id specified");
					return null;
				}
				else
				{
					return null;
				}
			}
			// Uses TryGetPluginInfo's defaults: one attempt against the configured endpoint.
			return TryGetPluginInfo();
		}

		public VCenterPluginIntegrationInfo TryGetExternalPluginInfo(string applianceIp, uint attemptNumber = 1, uint pauseSecBetweenAttempt = 5)
		{
			VCenterPluginInfo pluginInfo = null;

			string serviceEndpoint = "https://" + applianceIp;

			// Empty responses and unreadable bodies go straight to the next attempt without a
			// pause. Other errors pause for pauseSecBetweenAttempt seconds unless it was the last
			// attempt. Example: attemptNumber 3 and three timeouts give two 5 second pauses.
			while (attemptNumber > 0)
			{
				--attemptNumber;
				try
				{
					pluginInfo = PluginRestClient.Get<VCenterPluginInfo>(serviceEndpoint, EXTERNAL_API_PLUGIN_INFO,
						PluginRestClient.PluginCertificateUsageType.UseConsoleWebCertificate);
					if (pluginInfo == null)
					{
						Logger.Info($"Invalid response from appliance node '{applianceIp}'. Error ('Empty response')");
						continue;
					}

					Logger.Info($"Plugin info: [" +
								$"ver:'{pluginInfo.Version}', vCenterIP:'{pluginInfo.VCenterIp}', " +
								$"vCenterFQDN:'{pluginInfo.VCenterFQDN??"undefined"}', " +
								$"vCenterFQDNpreferable:'{pluginInfo.VCenterPreferFqdn}' Status:'{pluginInfo.Status}'" +
								"]");
				}
				catch (JsonSerializationException ex)
				{
					Logger.Info($"Invalid response from vCenter plugin '{applianceIp}'. * Plugin is disabled *. Error ('{ex?.Message ?? "unknown"}')");
					// just ignore its and do all of attemts
					continue;
				}
				catch (Exception ex)
				{
					// attemptNumber has already been decremented, so 0 here means this was the
					// last attempt and no pause follows.
					if (attemptNumber > 0)
					{
						Logger.Info($"vCenter plugin from appliance '{applianceIp}' is not responding " +
									$"[NumAttemptToWaitPluginReady='{attemptNumber}']. Error ('{ex.Message ?? "unknown"}') ");
						// Let's try again !!
						if (pauseSecBetweenAttempt > 0)
						{
							Thread.Sleep(TimeSpan.FromSeconds(pauseSecBetweenAttempt));
						}
					}
					else
					{
						Logger.Info($"vCenter plugin from appliance '{applianceIp}' is not responding. " +
									$"* Plugin is disabled *. Error ('{ex.Message ?? "unknown"}') ");
					}
					continue;
				}
				// Leaves the loop after the first response that could be read; pluginInfo keeps
				// it.
				break;
			}

			// The setup endpoint is built from the given appliance IP rather than from the local
			// management adapter.
			return new VCenterPluginIntegrationInfo
			{
				PluginEnabled = true,
				PluginEndpoint = serviceEndpoint,
				PluginSetupEndpoint = PluginDynamicSetupEndpoint(applianceIp),
				PluginSetupWizardUrl = PluginConfig.PluginSetupWizardUrl,
				VCenterPluginPageUrl = pluginInfo?.VCenterPluginUrl,
				PluginInfo = pluginInfo
			};
		}

		/// <inheritdoc/>
		public VCenterPluginIntegrationInfo TryGetPluginInfoFast()
		{
			// Zero attempts returns configuration values only, with no request to the plugin and
			// no PluginInfo.
			return TryGetPluginInfo(0, 0);
		}

		/// <inheritdoc/>
		public VCenterPluginIntegrationInfo TryGetPluginInfo(uint attemptNumber = 1, uint pauseBetweenAttemptInSec = 5)
		{
			// isPluginEnabled gates the query loop and comes from configuration only.
			// pluginEnabled is what the result reports, and it can drop to false when every
			// attempt fails.
			bool isPluginEnabled = true;

			bool pluginEnabled = PluginConfig.PluginEnabled;
			if (attemptNumber == 0)
			{
				return new VCenterPluginIntegrationInfo
				{
					PluginEnabled = pluginEnabled,
					PluginEndpoint = PluginConfig.PluginEndpoint,
					PluginSetupEndpoint = PluginConfig.PluginSetupEndpoint,
					PluginSetupWizardUrl = PluginConfig.PluginSetupWizardUrl
				};
			}

			// A null endpoint skips the queries even when configuration says enabled; in that case
			// the result still reports PluginEnabled from configuration.
			if (!pluginEnabled || PluginConfig.PluginEndpoint == null)
			{
				isPluginEnabled = false;
				Logger.Info("Plugin configured as disabled");
			}

			VCenterPluginInfo pluginInfo = null;

			string serviceEndpoint = PluginConfig.PluginEndpoint;

			Logger.Info("Plugin endpoint is '" + serviceEndpoint + "'");

			while (isPluginEnabled && attemptNumber > 0)
			{
				--attemptNumber;
				try
				{
					pluginInfo = RestClient.Get<VCenterPluginInfo>(serviceEndpoint, API_PLUGIN_INFO);
					// An empty response is retried at once without a pause and leaves
					// pluginEnabled as configured.
					if (pluginInfo == null)
					{
						Logger.Info("Invalid response from vCenter plugin '" + serviceEndpoint +
						            "'. * Plugin is disabled *. Error ('Empty response')");
						continue;
					}

					Logger.Info($"Plugin info: [" +
								$"ver:'{pluginInfo.Version}', vCenterIP:'{pluginInfo.VCenterIp}', " +
								$"vCenterFQDN:'{pluginInfo.VCenterFQDN??"undefined"}', " +
								$"vCenterFQDNpreferable:'{pluginInfo.VCenterPreferFqdn}' Status:'{pluginInfo.Status}'" +
								"]");

					pluginEnabled = true;
				}
				catch (JsonSerializationException ex)
				{
					Logger.Info($"Invalid response from vCenter plugin '{serviceEndpoint}'. " +
					            $"Error ('{ex?.Message ?? "unknown"}')");
					// just ignore its and do all of attemts
					continue;
				}
				catch (Exception ex)
				{
					// Only an exception on the last attempt marks the plugin disabled, and the
					// loop then ends because attemptNumber is 0. Example: 2 attempts that both
					// fail give one pause, then pluginEnabled false and no setup endpoint.
					if (attemptNumber > 0)
					{
						Logger.Info($"vCenter plugin '{PluginConfig.PluginEndpoint}' is not responding " +
									$"[NumAttemptToWaitPluginReady='{attemptNumber}']. Error ('{ex.Message ?? "unknown"}') ");
						// Let's try again !!
						if (pauseBetweenAttemptInSec > 0)
						{
							Thread.Sleep(TimeSpan.FromSeconds(pauseBetweenAttemptInSec));
						}
					}
					else
					{
						Logger.Info($"vCenter plugin '{PluginConfig.PluginEndpoint}' is not responding. " +
						            $"Error ('{ex.Message ?? "unknown"}') ");
						pluginEnabled = false;
					}
					continue;
				}
				break;
			}

			// PluginInfo is null when no attempt returned data. The setup endpoint is built from
			// the local management address only while pluginEnabled holds.
			var integrationInfo = new VCenterPluginIntegrationInfo
			{
				PluginEnabled = pluginEnabled,
				PluginEndpoint = serviceEndpoint,
				PluginSetupEndpoint = pluginEnabled ? PluginDynamicSetupEndpoint() : null,
				PluginSetupWizardUrl = PluginConfig.PluginSetupWizardUrl,
				VCenterPluginPageUrl = pluginInfo?.VCenterPluginUrl,
				PluginInfo = pluginInfo
			};

			return integrationInfo;
		}

		/// <inheritdoc/>
		public AsyncOperationResult RescanDatastore(PluginUISession pluginSession, SessionContext sessionContext, PluginTaskContext pluginContext = null)
		{
			// if sessionContext == null, create sessionContext based on plugin context data
			if (sessionContext == null)
			{
				// Without a session context, one is built for the task metadata: origin vCenter,
				// an empty role, the plugin context's service user login or the platform's
				// unknown-user name, and the console session uid from the UI session.
				sessionContext = new SessionContext
				{
					User = new UserContext
					{
						OriginSystem = "vCenter",
						Role = "",
						Name = pluginContext?.VCenterServiceUser?.Login ??
								CommandMetadata.GetUnknownUserName(),
						SessionUid = pluginSession?.consoleSessionUid
					},
				};
			}

			// The vCenter GUID identifies the task entity; its name falls back from FQDN to IP to
			// an empty string.
			var commandMetadata = CommandMetadata.CreateMetadata(sessionContext,
				"RESCAN_DATASTORE",
				new VSACommandMetadata.EntityDescriptor
				{
					EntityId = pluginContext?.VCenterGUID ?? "",
					EntityName = pluginContext?.VCenterFQDN ?? pluginContext?.VCenterIP ?? "",
					EntityTypeInfo = VSACommandEntityType.Datastore
				});
			// Runs as an async DatastoreRescan task and returns its id at once.
			CommandResponse commandResponse = _taskService.ExecuteTask(
				context => RescanDataStoreCommand(context, pluginSession),
				"RescanDatastores",
				CommandParameters.Create(CommandExecutionType.Async, TaskType.DatastoreRescan, commandMetadata));
			return new AsyncOperationResult(commandResponse.TaskId);
		}

		private string PluginDynamicSetupEndpoint(string applianceIp = null)
		{
			Logger.Info("Build the plugin setup endpoint ...");

			var setupEndpoint = PluginConfig.PluginSetupEndpoint;

			var applianceAddress = applianceIp;
			if (string.IsNullOrEmpty(applianceAddress))
			{
				HostNetworkSettingsModel data = null;
				try
				{
					// An error while reading the management adapter is logged and leaves the
					// address null.
					data = _nodeNetworkService.GetManagementAdapter();
					applianceAddress = data.IpAddress;
				}
				catch (Exception e)
				{
					Logger.Error("Failed getting management interface! Error ('" + e.Message + "')");
				}

				if (applianceAddress == null)
				{
					Logger.Warn("No configured management interface found! *** Plugin is disabled  ***");
				}
			}

			if (!string.IsNullOrEmpty(applianceAddress) && !string.IsNullOrEmpty(setupEndpoint))
			{
				setupEndpoint = UriHelper.BuildAbsolute("https", new HostString(applianceAddress), setupEndpoint);
			}
			else
			{
				setupEndpoint = null;
			}

			Logger.Info("Plugin setup endpoint is '" + (setupEndpoint ?? "undefined") + "'");
			return setupEndpoint;
		}

		/// <summary>
		/// Asks the plugin to rescan all datastores within the caller's vCenter UI session. It then
		/// holds the thread until the plugin's remote task finishes and maps that task's status to
		/// the operation result.
		/// </summary>
		private CommandResponse RescanDataStoreCommand(ICommandExecutionContext executionContext, PluginUISession pluginSession)
		{
			IProgress<ITaskProgress> progress = executionContext.TaskProgress;

			VCenterPluginRemoteTaskModel remoteTask;
			try
			{
				DatastoreRescanConfigModel rescanConfig = new DatastoreRescanConfigModel
				{
					RescanType = EDatastoreRescanType.All
				};

				remoteTask = RestClient.POST<VCenterPluginRemoteTaskModel>(
					PluginConfig.PluginEndpoint,
					API_DATASTORES_RESCAN,
					rescanConfig,
					new NameValueCollection
					{
						{ "vmware-api-gateway-url", pluginSession.endpoint },
						{ "vmware-api-session-id", pluginSession.sessionID }
					}
				);
			}
			catch (Exception e)
			{
				// If the rescan cannot be started, a localized "not started" failure is returned
				// with the error text.
				Logger.Error("Failed to start rescanning datastore. Error ('" + e.Message + "')");
				return CommandResponse.CreateCompleteResponse(DtoOperationResult.Failed(
					Localization.GetString(Localization.MsgID.WMFS_DATASTORE_RESCAN_FAILED_NOT_STARTED, e.Message)));
			}

			var result = new VCenterPluginRemoteTask(remoteTask.Id, PluginConfig.PluginEndpoint).TrackTaskFinished(progress);
			
			// A plugin-side error becomes a localized general rescan failure carrying the plugin's
			// message; otherwise the task value is returned as the result.
			if (result.Status == TaskResulStatustEnum.ErrorEnum)
			{
				Logger.Error("Failed to rescan datastore. Error ('" + result.ErrorMessage + "')");
				return CommandResponse.CreateCompleteResponse(DtoOperationResult.Failed(
					Localization.GetString(Localization.MsgID.WMFS_DATASTORE_RESCAN_FAILED_GENERAL, result.ErrorMessage)));
			}

			return CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete(result.Value));
		}

		/// <summary>
		/// A disabled configuration is valid whatever its endpoints are. An enabled one needs both
		/// a setup endpoint and a plugin endpoint, and an empty string counts as missing.
		/// </summary>
		private static bool ValidatePluginConfiguration(PluginConfiguration pluginConfig)
		{
			if (pluginConfig == null)
			{
				Logger?.Warn("No configuration found for vCenter");
				return false;
			}

			if (pluginConfig.PluginEnabled)
			{
				if (string.IsNullOrEmpty(pluginConfig.PluginSetupEndpoint))
				{
					Logger?.Warn("Plugin enabled but the 'PluginSetupEndpoint' is not configured");
					return false;
				}

				if (string.IsNullOrEmpty(pluginConfig.PluginEndpoint))
				{
					Logger?.Warn("Plugin enabled but the 'PluginEndpoint' is not configured");
					return false;
				}
			}

			return true;
		}

		private static string ConvertVCenterUserName(string name)
		{
			name = name ?? throw new ArgumentNullException(nameof(name));
			var parts = name.Split('\\', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 2)
			{
				return parts[1] + "@" + parts[0];
			}

			return name;
		}

		/// <summary>
		/// Shape bound from the Integration:VCenter configuration section. Property names must
		/// match the configuration keys for Bind to fill them.
		/// </summary>
		internal class PluginConfiguration
		{
			public bool PluginEnabled { get; set; }

			public string PluginSetupEndpoint { get; set; }
			public string PluginSetupWizardUrl { get; set; }

			public string PluginEndpoint { get; set; }
		}

		/// <summary>
		/// Section names: the plugin settings live in the VCenter child of the Integration section.
		/// </summary>
		internal class ConfigIntegrationConstants
		{
			public const string IntegrationSection = "Integration";
			public const string VCenter = "VCenter";
		}

		/// <summary>
		/// Reads the settings once, for the Lazy above. Any problem (no app configuration, no
		/// Integration section, invalid settings or a bind error) gives a new default configuration
		/// with PluginEnabled false rather than the partly bound one, so the plugin is treated as
		/// disabled.
		/// </summary>
		private static PluginConfiguration ReadPluginConfiguration()
		{
			Logger?.Info("Reading plugin configuration ...");

			// The app configuration is reached through a static platform reference, so no instance
			// state is needed and the method can be static.
			IConfigurationRoot appConfig = VSAManagmentRestProvider.Platform.Parameters.AppConfig;

			var pluginConfig = new PluginConfiguration();

			if (appConfig == null)
			{
				Logger?.Info("No configuration found for vCenter. * Plugin is disabled *. Error ('Root configuration section is 'null')");
				return pluginConfig;
			}

			IConfigurationSection integrationSection = appConfig.GetSection(ConfigIntegrationConstants.IntegrationSection);
			if (integrationSection.Exists() == false)
			{
				Logger?.Info("No configuration section found for vCenter. * Plugin is disabled *.");
				return pluginConfig;
			}

			var config = new PluginConfiguration();
			try
			{
				// Bind with a key reads the VCenter child of the Integration section into config.
				integrationSection.Bind(ConfigIntegrationConstants.VCenter, config);
			
				if (!ValidatePluginConfiguration(config))
				{
					Logger?.Info("Wrong configuration provided for vCenter. * Plugin is disabled *.");
					return pluginConfig;
				}

				// A valid but disabled configuration is still returned as read, endpoints
				// included.
				if (!config.PluginEnabled)
				{
					Logger?.Info("Plugin is disabled");
				}
			}
			catch (Exception e)
			{
				Logger?.Info("Invalid configuration found for vCenter. Error ('" + (e.Message ?? "unknown") + "'). * Plugin is disabled *");
				return pluginConfig;
			}

			return config;
		}

		/// <summary>
		/// Maps plugin REST error codes to explanations for the user; any code not listed gives an
		/// empty string.
		/// </summary>
		private string GetErrorMessageFromStatusCode(HttpStatusCode statusCode)
        {
			switch (statusCode)
			{
				case HttpStatusCode.BadRequest:
					return "Provided incorrect/incomplete data for new user";
				case HttpStatusCode.Unauthorized:
					return "Provided credentials is not valid for current vCenter";
				case HttpStatusCode.Forbidden:
					return "Provided user doesn't has sufficient rights to work with plugin";
				case HttpStatusCode.ServiceUnavailable:
					return "Plugin is not enabled/installed on any vCenter  ";
				case HttpStatusCode.InternalServerError:
					return "Internal Server Error. The request has been received but could not be completed because of an internal error";
				default:
					return string.Empty;
			}
		}
	}
}
