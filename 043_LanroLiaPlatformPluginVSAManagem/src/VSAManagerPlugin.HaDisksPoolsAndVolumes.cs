/*
 * Exposes the plugin's storage operations as named command handlers. They cover HA partners and HA
 * virtual disks, iSCSI HA creation tasks, HA channels and sync strategy, virtual volumes, SPDK
 * settings and environment, access rights, storage pools and pool profiles, storage volumes, and
 * the zero-day wizard. Each handler builds an ICommandContext from the incoming execution context
 * and, where needed, maps its plugin DTO to the storage-side model with _componentsModelMapper. It
 * then calls the matching _frontController or _wizardService method and blocks on it with
 * GetAwaiter().GetResult(). Results come back through the same mapper, wrapped in a
 * DtoOperationResult that carries the reference value from the request metadata. Exceptions raised
 * inside a handler's try block are logged and become a failed DtoOperationResult. Query handlers
 * replace the message with "Unknown error.", while change handlers pass it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.Log.Extenssions;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Nvme;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Wizard;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualDisk;
using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.Plugin.VSAManagement
{
	public partial class VSAManagerPlugin : PlatformPlugin, IVSAManager
	{
		/// <summary>
		/// Removes HA partners of a disk. The plugin-side DtoDeleteHaPartnerParams is mapped to the
		/// storage-management type of the same name before the front controller sees it. On success
		/// the handler returns a bare Complete() with no payload.
		/// </summary>
		[PluginCommandHandler("RemoveHaPartner", new[] { "storage" }, true)]
		public DtoOperationResult DeleteHaPartner(LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoDeleteHaPartnerParams dtoDeleteHaPartnerParams, ICommandExecutionContext context)
		{
			// Built before the try, so an exception from GetCommandContext is not caught here and
			// leaves the method.
			ICommandContext commandContext = GetCommandContext(context);
			try
			{
				// String.Join runs inside the try, so a null PartnerTargetNames ends up as a
				// failed result, not an unhandled exception.
				Logger.DebugMethodStarted(
					$"Remove HA partner. " +
					$"[nodeIds: {String.Join(",", dtoDeleteHaPartnerParams.PartnerTargetNames)}, " +
					$"diskId: {dtoDeleteHaPartnerParams.DiskId}, " +
					$"force flag: {dtoDeleteHaPartnerParams.Force}]");

				// GetAwaiter().GetResult() blocks until the removal finishes and rethrows the
				// task's own exception rather than an AggregateException, so ex.Message in the
				// catch below is the controller's message.
				_frontController.RemoveHaPartnerAsync(
					_componentsModelMapper.Map<LanroLia.Storage.Management.DTO.DtoDeleteHaPartnerParams>(dtoDeleteHaPartnerParams), commandContext).GetAwaiter().GetResult();

				Logger.DebugMethodFinished();
				return DtoOperationResult.Complete();
			}
			catch (Exception ex)
			{
				Logger.Error(ex.Message);
				Logger.Debug($"Stack Trace: {ex.StackTrace}");
				// The failed result carries the raw exception message plus the same metadata
				// reference value a success would use; the last argument is true, as in every
				// failure branch below.
				return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Creates an HA virtual disk; the plugin DTO goes to the front controller unmapped.
		/// </summary>
		[PluginCommandHandler("CreateHaVirtualDisk", new[] { "storage" }, true)]
		public DtoOperationResult CreateHaVirtualDisk(DtoVirtualVolumeCreateParams dtoVirtualVolumeCreateParams, ICommandExecutionContext context)
		{
			ICommandContext commandContext = GetCommandContext(context);
			try
			{
				Logger.Info($"Create Ha Virtual Volume");
				// No success line is logged and nothing is mapped; whatever DtoOperationResult the
				// controller builds is passed back unchanged.
				return _frontController.CreateHaVirtualDiskAsync(dtoVirtualVolumeCreateParams, commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				// The null-conditional chain keeps this log line from throwing on a null or empty
				// Nodes list; in either case NodeIds is logged as ''.
				Logger.Error($"Failed to create HA Virtual Volume [Virtual disk: {dtoVirtualVolumeCreateParams.Name} NodeIds:'{dtoVirtualVolumeCreateParams.Nodes?.FirstOrDefault()?.NodeId}']. (Error:'{e.Message}')");
				Logger.Debug($"Exception: {e.Message}. Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Registers an iSCSI HA creation task; the storage-management DTO is taken directly, with
		/// no mapping step, and success is a bare Complete().
		/// </summary>
		[PluginCommandHandler("RegisterIscsiHaCreationTask", new[] { "storage" }, true)]
		public DtoOperationResult RegisterIscsiHaCreationTask(LanroLia.Storage.Management.DTO.DtoVirtualVolumeRegisterParams registerParams, ICommandExecutionContext context)
		{
			try
			{
				// GetCommandContext is called inside the try here, so unlike the HA partner
				// handler a failure while building the context also becomes a failed result.
				_frontController.RegisterIscsiHaCreationTaskAsync(registerParams, GetCommandContext(context)).GetAwaiter().GetResult();
				return DtoOperationResult.Complete();
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to register the iSCSI HA creation task. (Error:'{e.Message}')");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Marks the iSCSI HA creation task as completed using the same pattern: no mapping,
		/// context built inside the try, bare Complete() on success.
		/// </summary>
		[PluginCommandHandler("CompleteIscsiHaCreationTask", new[] { "storage" }, true)]
		public DtoOperationResult CompleteIscsiHaCreationTask(LanroLia.Storage.Management.DTO.DtoVirualVolumeCompletedParams completedParams, ICommandExecutionContext context)
		{
			try
			{
				_frontController.CompleteIscsiHaCreationTaskAsync(completedParams, GetCommandContext(context)).GetAwaiter().GetResult();
				return DtoOperationResult.Complete();
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to complete the iSCSI HA creation task. (Error:'{e.Message}')");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Changes the HA communication channels of one virtual disk; the controller's own
		/// DtoOperationResult is returned unchanged, and VirtualDiskId identifies the disk in the
		/// failure log.
		/// </summary>
		[PluginCommandHandler("ChangeHaCommunicationChannels", new[] { "storage" }, true)]
		public DtoOperationResult ChangeHaCommunicationChannels(DtoHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandExecutionContext context)
		{
			ICommandContext commandContext = GetCommandContext(context);
			try
			{
				Logger.Info("Change Ha communication channels.");
				return  _frontController.ChangeHaCommunicationChannelsAsync(haCommunicationChannelsConfig, commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to change HA communication channels. [Virtual disk ID: {haCommunicationChannelsConfig.VirtualDiskId}]. (Error:'{e.Message}')");
				Logger.Debug($"Exception: {e.Message}. Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Handles the "ChangePartnerHaCommunicationChannels" command and runs synchronously
		/// despite the method name. Its failure log text matches ChangeHaCommunicationChannels word
		/// for word, so only the info line logged first tells the two apart.
		/// </summary>
		[PluginCommandHandler("ChangePartnerHaCommunicationChannels", new[] { "storage" }, true)]
		public DtoOperationResult ChangePartnerHaChannelsAsync(
			DtoPartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandExecutionContext context)
		{
			ICommandContext commandContext = GetCommandContext(context);
			try
			{
				Logger.Info("Change Partner HA communication channels.");
				return _frontController.ChangePartnerHaChannelsAsync(haCommunicationChannelsConfig, commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to change HA communication channels. [Virtual disk ID: {haCommunicationChannelsConfig.VirtualDiskId}]. (Error:'{e.Message}')");
				Logger.Debug($"Exception: {e.Message}. Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Deletes a virtual volume on the node given by nodeId, which travels separately from the
		/// mapped VirtualVolumeDeleteParams.
		/// </summary>
		[PluginCommandHandler("DeleteVirtualVolume", new[] { "storage" }, true)]
		public DtoOperationResult DeleteVirtualVolume(string nodeId, DtoVirtualVolumeDeleteParams dtoVirtualVolumeDeleteParams, ICommandExecutionContext context)
		{
			// Built directly from the cancel token, progress reporter and metadata instead of
			// through GetCommandContext; the volume, SPDK-change, access-rights and storage-volume
			// handlers all use this form.
			ICommandContext commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

			try
			{
				Logger.Info($"Delete Virtual Volume '{ dtoVirtualVolumeDeleteParams.VirtualVolumeName }'");
				return _frontController.DeleteVirtualVolumeAsync(nodeId, _componentsModelMapper.Map<VirtualVolumeDeleteParams>(dtoVirtualVolumeDeleteParams), commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				// Only nodeId is logged on failure; the volume name appears in the info line
				// above.
				Logger.Error($"Failed to delete Virtual Volume [NodeId:'{nodeId}']. (Error:'{e.Message}')");
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Edits a virtual volume; as with delete, nodeId is a separate argument and the edit
		/// parameters are mapped to VirtualVolumeEditParams.
		/// </summary>
		[PluginCommandHandler("EditVirtualVolume", new[] { "storage" }, true)]
		public DtoOperationResult EditVirtualVolume(string nodeId, DtoVirtualVolumeEditParams dtoVirtualVolumeEditParams, ICommandExecutionContext context)
		{
			ICommandContext commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

			try
			{
				// The NodeId inside the DTO is only logged; it is the nodeId argument that goes to
				// the controller and into the failure log, and the two are not compared here.
				Logger.Info($"Edit Virtual Volume '{dtoVirtualVolumeEditParams.Name}' " +
					$"[NodeId: {dtoVirtualVolumeEditParams.NodeId}, DiskId: {dtoVirtualVolumeEditParams.DiskId}, NewSizeBytes: {dtoVirtualVolumeEditParams.NewSizeBytes}]");
				return _frontController.EditVirtualVolumeAsync(nodeId, _componentsModelMapper.Map<VirtualVolumeEditParams>(dtoVirtualVolumeEditParams), commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to edit Virtual Volume [NodeId:'{nodeId}']. (Error:'{e.Message}')");
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Switches the HA sync strategy of one disk to changeParams.NewType; the parameters go to
		/// the controller unmapped and its result is returned as is.
		/// </summary>
		[PluginCommandHandler("ChangeHaSyncStrategy", new[] { "storage" }, true)]
		public DtoOperationResult ChangeHaSyncStrategy(DtoChangeSyncStrategyParams changeParams, ICommandExecutionContext context)
		{
			var commandContext = GetCommandContext(context);

			try
			{
				Logger.Info(
					$"Change HA sync strategy  " +
					$"[nodeId: {changeParams.NodeId}, " +
					$"diskId: {changeParams.DiskId}, " +
					$"New sync strategy: {changeParams.NewType}]");

				return _frontController.ChangeHaSyncStrategyAsync(changeParams, commandContext).GetAwaiter().GetResult();
			}
			catch (Exception ex)
			{
				Logger.Error(ex.Message);
				Logger.Debug($"Stack Trace: {ex.StackTrace}");
				return new DtoOperationResult(false, ex.Message, GetReturnReferenceValue(context.Metadata), true);
			}

		}

		/// <summary>
		/// Reads the current SPDK settings and returns them, mapped to DtoSpdkSettings, as the
		/// payload.
		/// </summary>
		[PluginCommandHandler("GetSpdkSettings", new[] { "storage" }, readOnly: false)]
		public DtoOperationResult GetSpdkSettings(ICommandExecutionContext context)
		{
			GetCommandContext(context);

			try
			{
				// The controller call takes no context, so this read gets no cancel token or
				// progress reporter from the command.
				SpdkSettings spdkSettings = _frontController.GetSpdkSettingsAsync().GetAwaiter().GetResult();
				return DtoOperationResult.Completed(_componentsModelMapper.Map<DtoSpdkSettings>(spdkSettings),
					GetReturnReferenceValue(context.Metadata));
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				// Query failures return the fixed text "Unknown error." to the caller; the real
				// message only reaches the log above.
				return new DtoOperationResult(false, "Unknown error.", GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Applies new SPDK settings: the DTO is mapped to SpdkSettings, sent to the controller,
		/// and the settings it returns are mapped back for the reply.
		/// </summary>
		[PluginCommandHandler("ChangeSpdkSettings", new[] { "storage" }, true)]
		public DtoOperationResult ChangeSpdkSettings(DtoSpdkSettings settings, ICommandExecutionContext context)
		{
			ICommandContext commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);
			try
			{
				Logger.Info($"Change SPDK settings: '{settings.ToJsonNew()}'");
				SpdkSettings newSpdkSettings = _componentsModelMapper.Map<SpdkSettings>(settings);
				SpdkSettings result = _frontController.ChangeSpdkSettingsAsync(newSpdkSettings, commandContext).GetAwaiter().GetResult();
				// The payload is built from the controller's returned settings, not from the
				// request, so the reply reflects what the controller hands back.
				return DtoOperationResult.Completed(_componentsModelMapper.Map<DtoSpdkSettings>(result), GetReturnReferenceValue(context.Metadata));
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to change SPDK settings. (Error:'{e.Message}')");
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Registered under the "systemServices" category rather than "storage".
		/// </summary>
		[PluginCommandHandler("PrepareSpdkEnvironment", new[] { "systemServices" }, true)]
		public DtoOperationResult PrepareSpdkEnvironment(ICommandExecutionContext context)
		{
			ICommandContext commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

			try
			{
				Logger.Info("Prepare SPDK environment.");
				_frontController.PrepareSpdkEnvironmentAsync(commandContext).GetAwaiter().GetResult();
				// Success carries a null payload together with the reference value.
				return DtoOperationResult.Completed(null, GetReturnReferenceValue(context.Metadata));
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to prepare SPDK environment. (Error:'{e.Message}')");
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Changes access rights of one initiator on a virtual disk. The DTO, including its Action,
		/// is mapped to ChangeAccessRightsParams, and the controller's result is returned as is.
		/// </summary>
		[PluginCommandHandler("ChangeAccessRights", new[] { "storage" }, true)]
		public DtoOperationResult ChangeAccessRights(DtoChangeAccessRightsParams dtoChangeAccess, ICommandExecutionContext context)
		{
			ICommandContext commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

			try
			{
				Logger.Info($"Change access rights [NodeId: {dtoChangeAccess.NodeId}, Initiator: {dtoChangeAccess.InitiatorId}, " +
					$"diskId: {dtoChangeAccess.VirtualDiskId} Action: {dtoChangeAccess.Action}']");

				return _frontController.ChangeAccessRightsAsync(
					_componentsModelMapper.Map<ChangeAccessRightsParams>(dtoChangeAccess), commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to hange access rights. (Error:'{e.Message}')");
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Lists the storage pools of one node and returns them as a DtoList&lt;DtoStoragePool&gt;.
		/// </summary>
		[PluginCommandHandler("GetStoragePools", new[] { "storage" }, readOnly: false)]
		public DtoOperationResult GetStoragePools(string nodeId, ICommandExecutionContext context)
		{
			var commandContext = GetCommandContext(context);
			List<ApplianceStoragePool> lApplianceStoragePool;
			try
			{
				// Only the fetch is inside the try; the list is held in lApplianceStoragePool so
				// the mapping can run after the catch.
				lApplianceStoragePool = _frontController.GetStoragePools(nodeId, commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, "Unknown error.", GetReturnReferenceValue(context.Metadata), true);
			}

			// Mapping runs outside the try, so an exception raised while mapping is not turned
			// into a failed result here. Each pool maps one-to-one in the controller's order, and
			// an empty list gives an empty DtoList.
			return DtoOperationResult.Completed(new DtoList<DtoStoragePool>((lApplianceStoragePool.Select(x => _componentsModelMapper.Map<DtoStoragePool>(x)).ToList())), GetReturnReferenceValue(context.Metadata));
		}

		/// <summary>
		/// Lists virtual volumes of a node. groupByLun goes straight to the controller, and each
		/// returned entry is mapped to DtoVirtualVolume after the try, as with the pools.
		/// </summary>
		[PluginCommandHandler("GetVirtualVolumes", new[] { "storage" }, readOnly: false)]
		public DtoOperationResult GetVirtualVolumes(string nodeId, bool groupByLun, ICommandExecutionContext context)
		{
			var commandContext = GetCommandContext(context);
			List<StorageVirtualVolume> lStorageVolumes;
			try
			{
				lStorageVolumes = _frontController.GetVirtualVolumesAsync(nodeId, groupByLun, commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, "Unknown error.", GetReturnReferenceValue(context.Metadata), true);
			}

			return DtoOperationResult.Completed(new DtoList<DtoVirtualVolume>((lStorageVolumes.Select(x => _componentsModelMapper.Map<DtoVirtualVolume>(x)).ToList())), GetReturnReferenceValue(context.Metadata));
		}

		/// <summary>
		/// Handles "GetPoolsAvailableProfiles": for the given physical disks it asks the controller
		/// which pool profiles are available and returns the answer mapped to
		/// DtoAvailabilityProfilesInfo.
		/// </summary>
		[PluginCommandHandler("GetPoolsAvailableProfiles", new[] { "storage" }, readOnly: false)]
		public DtoOperationResult GetPoolsAvailableConfigurations(IEnumerable<DtoPhysicalDiskIdentity> disks, ICommandExecutionContext context)
		{
			var commandContext = GetCommandContext(context);
			AvailabilityProfilesInfo availabilityProfilesInfos;
			try
			{
				// The disk identities are passed on as the plugin DTO sequence, without mapping.
				availabilityProfilesInfos = _frontController.GetPoolsAvailableConfigurationsAsync(disks, commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, "Unknown error.", GetReturnReferenceValue(context.Metadata), true);
			}

			return DtoOperationResult.Completed(_componentsModelMapper.Map<DtoAvailabilityProfilesInfo>(availabilityProfilesInfos), GetReturnReferenceValue(context.Metadata));
		}

		/// <summary>
		/// Handles "GetPoolProfile" for one pool on one node. Here the mapping is inside the try,
		/// so a mapping failure also becomes "Unknown error.".
		/// </summary>
		[PluginCommandHandler("GetPoolProfile", new[] { "storage" }, readOnly: false)]
		public DtoOperationResult GetPoolProfileBasedAvailableConfigurations(string nodeId, string poolId, ICommandExecutionContext context)
		{
			var commandContext = GetCommandContext(context);
			try
			{
				PoolAvailableConfiguration availabilityProfilesInfos = _frontController.GetPoolProfileBasedAvailableConfigurationsAsync(nodeId, poolId, commandContext).GetAwaiter().GetResult();
				return DtoOperationResult.Completed(_componentsModelMapper.Map<DtoPoolAvailableConfiguration>(availabilityProfilesInfos), GetReturnReferenceValue(context.Metadata));
			}
			catch (Exception ex)
			{
				Logger.Error($"Get pool profile based available configurations for '{poolId}' error: {ex.Message}.");
				Logger.Debug($"Stack Trace: {ex.StackTrace}");
				// Unlike the other queries, the failure log names the poolId, while the caller
				// still only sees the generic text.
				return new DtoOperationResult(false, "Unknown error.", GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Resets the zero-day wizard through _wizardService rather than the front controller,
		/// passing the raw execution context instead of an ICommandContext.
		/// </summary>
		[PluginCommandHandler("ResetZeroDayWizard", new[] { "storage" }, true)]
		public DtoOperationResult ResetZeroDayWizard(ICommandExecutionContext context)
		{
			try
			{
				// The null-conditional operator short-circuits the whole chain, so when
				// _wizardService is null nothing is awaited and the handler still returns
				// Complete().
				_wizardService?.ResetZeroDayWizardAsync(context).GetAwaiter().GetResult();
				return DtoOperationResult.Complete();
			}
			catch (Exception e)
			{
				Logger.Error($"[FRW]: Failed to reset zero day wizard. (Error:'{e.Message}')");
				Logger.Debug($"[FRW]: Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Runs the zero-day wizard with wizardParams; failures are tagged [FRW] in the log, like
		/// the reset above.
		/// </summary>
		[PluginCommandHandler("RunZeroDayWizard", new[] { "storage" }, true)]
		public DtoOperationResult RunZeroDayWizard(DtoZeroDayWizardParams wizardParams, ICommandExecutionContext context)
		{
			try
			{
				// The same short-circuit as the reset applies: a null _wizardService means success
				// is reported without anything being run.
				_wizardService?.RunZeroDayWizardAsync(wizardParams, context).GetAwaiter().GetResult();
				return DtoOperationResult.Complete();
			}
			catch (Exception e)
			{
				Logger.Error($"[FRW]: Failed to run zero day wizard. (Error:'{e.Message}')");
				Logger.Debug($"[FRW]: Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Lists the storage volumes of a node, typed as the fully qualified StorageVolume from the
		/// storage-management DTO namespace.
		/// </summary>
		[PluginCommandHandler("GetStorageVolumes", new[] { "storage" }, readOnly: false)]
		public DtoOperationResult GetStorageVolumes(string nodeId, ICommandExecutionContext context)
		{
			var commandContext = GetCommandContext(context);
			List<LanroLia.Storage.Management.DTO.StorageVolume> lStorageVolumes;
			try
			{
				lStorageVolumes = _frontController.GetStorageVolumesAsync(nodeId, commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, "Unknown error.", GetReturnReferenceValue(context.Metadata), true);
			}

			// Each volume is mapped to DtoStorageVolume after the try, so, as with pools, only the
			// fetch is covered by the catch.
			return DtoOperationResult.Completed(new DtoList<DtoStorageVolume>((lStorageVolumes.Select(x => _componentsModelMapper.Map<DtoStorageVolume>(x)).ToList())), GetReturnReferenceValue(context.Metadata));
		}

		/// <summary>
		/// Creates one or more storage volumes on a node from the mapped
		/// CreateStorageVolumesParams; the controller's result is returned as is.
		/// </summary>
		[PluginCommandHandler("CreateStorageVolume", new[] { "storage" }, true)]
		public DtoOperationResult CreateStorageVolume(string nodeId, DtoCreateVolumesParams dtoCreateVolumesParams, ICommandExecutionContext context)
		{
			ICommandContext commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

			try
			{
				return _frontController.CreateStorageVolumeAsync(nodeId, _componentsModelMapper.Map<CreateStorageVolumesParams>(dtoCreateVolumesParams), commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				// Only the first volume's name is logged; with a null or empty Volumes list the
				// name is logged as ''.
				Logger.Error($"Failed to create volume [Name:'{dtoCreateVolumesParams.Volumes?.FirstOrDefault()?.VolumeName}']. (Error:'{e.Message}')");
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}

		/// <summary>
		/// Edits one storage volume on a node; the DTO is mapped to EditStorageVolumeParams, and
		/// its VolumeId identifies the volume in the failure log.
		/// </summary>
		[PluginCommandHandler("EditStorageVolume", new[] { "storage" }, true)]
		public DtoOperationResult EditStorageVolume(string nodeId, DtoEditVolumeParams dtoEditVolumeParams, ICommandExecutionContext context)
		{
			ICommandContext commandContext = new CommandContext(context.CancelToken, context.TaskProgress, context.Metadata);

			try
			{
				return _frontController.EditStorageVolumeAsync(nodeId, _componentsModelMapper.Map<EditStorageVolumeParams>(dtoEditVolumeParams), commandContext).GetAwaiter().GetResult();
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to edit volume [Id:'{dtoEditVolumeParams.VolumeId}']. (Error:'{e.Message}')");
				Logger.Debug($"Stack Trace: {e.StackTrace}");
				return new DtoOperationResult(false, e.Message, GetReturnReferenceValue(context.Metadata), true);
			}
		}
	}
}
