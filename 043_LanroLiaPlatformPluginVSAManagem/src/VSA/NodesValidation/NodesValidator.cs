/*
 * Checks whether a set of nodes can form an HA configuration, running hardware, volume, license
 * and network checks in that order and stopping at the first failure. Every check reads node state
 * from the shared IStorageManager and blocks synchronously on its async calls. The required size
 * comes from an optional existing virtual disk and feeds both the volume search and the license
 * capacity check. Compatible volumes found early are carried into the final success or warning
 * result. Network problems that are not critical become warnings rather than failures.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.VSA.HA;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Storage.Management.Storage.Services.VirtualVolumes;
using LanroLia.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using NLog;
using DtoStorageNodeType = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoStorageNodeType;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NodesValidation
{
	internal class NodesValidator
	{
		/// <summary>
		/// This is the source of appliances, licenses and volumes for all checks; the virtual
		/// volume service is read from it on each access.
		/// </summary>
		private IStorageManager _storageManager;

		private IVirtualVolumeManagementService _virtualVolumeManagementService => _storageManager.VirtualVolumeManagementService;
		private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

		public NodesValidator(IStorageManager storageManager)
		{
			_storageManager = storageManager;
		}

		/// <summary>
		/// The method is not async and wraps its results with Task.FromResult, so an exception such
		/// as an unknown node in the network step is thrown directly to the caller instead of
		/// through the returned task.
		/// </summary>
		public virtual Task<DtoOperationResult> ValidateNodesAsync(DtoHaValidateConfigParams dtoHaValidateConfigParams, ICommandContext context)
		{
			var hardwareValidationResult = ValidateHardwareBetweenNodes(dtoHaValidateConfigParams.Nodes, context);
			if (!hardwareValidationResult.Successfully)
			{
				return Task.FromResult(hardwareValidationResult);
			}

			// Stays 0 when no serial id is given or no matching disk exists, so the volume and
			// capacity checks then require no extra space.
			long requiredSizeBytes = 0;

			if (!string.IsNullOrEmpty(dtoHaValidateConfigParams.VirtualDiskSerialId))
			{
				// Looks up the disk by serial id among all virtual volumes, skipping ChildHANode
				// entries so the capacity is taken from a non-child entry.
				var virtualDisk = _virtualVolumeManagementService.GetVirtualVolumesAsync(null, false, context).GetAwaiter().GetResult().Where(d => d.SerialId == dtoHaValidateConfigParams.VirtualDiskSerialId && d.HaNodeType != MiveRel.Service.Client.Common.Types.MiverelHaNodeType.ChildHANode).FirstOrDefault();
				requiredSizeBytes = virtualDisk?.Capacity ?? 0;
			}

			_logger.Info($"Validate nodes: [VirtualDiskSerialId: '{dtoHaValidateConfigParams.VirtualDiskSerialId}', RequiredSize: {requiredSizeBytes}]");

			var compatibleVolumes = ValidateNodeVolumes(requiredSizeBytes, dtoHaValidateConfigParams.Protocol, dtoHaValidateConfigParams.Nodes, context);
			// Null and empty both mean no storage node offered a fitting volume; the
			// NoCompatibleVolumesWasFound state in the payload marks this outcome.
			if (compatibleVolumes.IsNullOrEmpty())
			{
				_logger.Error(Error.ERR_MSG_NO_COMPATIBLE_VOLUMES_WAS_FOUND);
				return Task.FromResult(new DtoOperationResult(true, Error.ERR_MSG_NO_COMPATIBLE_VOLUMES_WAS_FOUND, new DtoValidateNodesResult(DtoValidateNodeState.NoCompatibleVolumesWasFound, Error.ERR_MSG_NO_COMPATIBLE_VOLUMES_WAS_FOUND)));
			}

			var licensingValidationResult = this.ValidateNodesLicense(requiredSizeBytes, dtoHaValidateConfigParams.Nodes, context);

			if (!licensingValidationResult.Successfully)
			{
				return Task.FromResult(licensingValidationResult);
			}

			// Each requested node, storage or not, is converted to an appliance; ToList forces the
			// conversion here, so an unknown id throws before any network check runs.
			var connectivityCheck = new NodesNetworksValidator(_storageManager)
				.ValidateNetworksBetweenNodes(dtoHaValidateConfigParams.Nodes.Select(ConvertNodeInfoToAppliance).ToList(), context);


			if (NodesNetworksValidator.IsValidationCriticalError(connectivityCheck))
			{
				var dto = new Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoNetworkValidationResult
				{
					Result = connectivityCheck.Result,
					Message = connectivityCheck.Message
				};

				return Task.FromResult(new DtoOperationResult(true, "CheckConnectionBetweenNodes failed",
					DtoValidateNodesResult.GetDto(dto)));
			}

			// Any result other than Valid that is not critical still completes, but the warning's
			// result and message go into the payload.
			if (connectivityCheck != DtoNetworkValidationResult.Valid())
			{
				return Task.FromResult(CreateWarningNodesValidationResult(connectivityCheck, compatibleVolumes));
			}

			return Task.FromResult(CreateSuccessNodesValidationResult(compatibleVolumes));
		}

		/// <summary>
		/// Finds the appliance whose Id equals the node id and pairs it with the node's requested
		/// type.
		/// </summary>
		private DtoApplianceInfo ConvertNodeInfoToAppliance(DtoNodeInfo nodeInfo)
		{
			var nodeAppliance = _storageManager.StorageAppliances.Values.FirstOrDefault(x=> x.Id.Equals(nodeInfo.NodeId));

			if (nodeAppliance == null)
			{
				throw new Exception("Node connection validation error: the source node '" + nodeInfo.NodeId +
				                    "' not found. ");
			}

			return new DtoApplianceInfo(nodeAppliance, nodeInfo.Type);
		}

		/// <summary>
		/// Only storage nodes are compared; with none found the check passes.
		/// </summary>
		private DtoOperationResult ValidateHardwareBetweenNodes(List<DtoNodeInfo> nodeIds, ICommandContext context)
		{
			// Reassigning the parameter builds a new filtered list; the caller's list is left
			// untouched.
			nodeIds = nodeIds.Where(x => x.Type == DtoStorageNodeType.MiveRelStorage).ToList();

			// Nodes come out in StorageAppliances order, so the reference node is the first one
			// found there, not the first one requested.
			var nodes = _storageManager.StorageAppliances
				.Select(x => x.Value)
				.Where(node => nodeIds.Any(y => y.NodeId == node.Id))
				.Select(x => x.GetDtoStorageNodeAsync(false, false, true, context).GetAwaiter().GetResult())
				.ToList();

			var defaultNode = nodes.FirstOrDefault();
			// CPU values must be equal and memory must match in whole GiB, so 16.4 and 16.9 GiB
			// both count as 16 and pass. A node with missing hardware compares as a null CPU and 0
			// memory.
			if (defaultNode != null && !nodes.All(node =>
					node?.Hardware?.CPU == defaultNode?.Hardware?.CPU &&
					BytesToGb(node?.Hardware?.MemorySizeBytes ?? 0) == BytesToGb(defaultNode?.Hardware?.MemorySizeBytes ?? 0)))
			{
				var description = new System.Text.StringBuilder();
				// On a mismatch, every node is described, matching or not. Each entry is followed
				// by an empty line, and TrimEnd removes the one after the last entry.
				foreach (var node in nodes)
				{
					description.AppendLine(string.Format(Error.ERR_MSG_HARDWARE_NODES_MISTMATCH, node?.NodeName,
						node?.Hardware?.CPU, BytesToGb(node?.Hardware?.MemorySizeBytes ?? 0)));
					description.AppendLine("");
				}

				return new DtoOperationResult(false, "Incompatible hardware configuration",
					new DtoValidateNodesResult(DtoValidateNodeState.IncompatibleHardware,
						description.ToString().TrimEnd()));
			}

			return CreateSuccessNodesValidationResult();
		}

		/// <summary>
		/// Collects volume candidates from storage nodes only, but the appliance lookup by indexer
		/// still runs for every node before the type check.
		/// </summary>
		private List<DtoCompatibleVolumes> ValidateNodeVolumes(long requiredSizeBytes, DtoHaValidateProtocol protocol, List<DtoNodeInfo> nodeIds, ICommandContext context)
		{
			var compatibilityParser = new CompatibleVolumeValidator();

			foreach (var node in nodeIds)
			{
				var storageSystem = _storageManager.StorageAppliances[node.NodeId];

				if (node.Type == DtoStorageNodeType.MiveRelStorage)
				{

					// Volumes, pools and physical disks are fetched one after another for each
					// node and handed together to the validator with the required size and
					// protocol.
					var storageVolumes = storageSystem.GetStorageVolumesAsync(context).GetAwaiter().GetResult();
					var storagePools = storageSystem.GetStoragePoolsAsync(context).GetAwaiter().GetResult();
					var physicalDisks = storageSystem.GetPhysicalDiskAsync(node.NodeId, context).GetAwaiter().GetResult();
					compatibilityParser.AddAppliance(node.NodeId, node.VolumeId, requiredSizeBytes, storageVolumes, storagePools, physicalDisks, protocol);

				}
			}

			return compatibilityParser.GetCompatibletVolumes();
		}

		/// <summary>
		/// Checks each node's license in turn and returns on the first failure; the first license
		/// seen becomes the reference that every later node must match.
		/// </summary>
		private DtoOperationResult ValidateNodesLicense(long requiredSizeBytes, List<DtoNodeInfo> nodeInfo, ICommandContext context)
		{
			var licenseId = string.Empty;
			// Ordering by Type fixes which node's license becomes the reference, and the count of
			// this list is what ServersPerLicense is compared with.
			var nodesToValidate = nodeInfo.OrderBy(x => x.Type).Select(n => n.NodeId).ToList();

			// Nodes that name a VolumeId are exempt from the capacity limit below.
			var localStorageNodes = (nodeInfo.Where(n => !string.IsNullOrEmpty(n.VolumeId)))?.Select(n => n.NodeId).ToList() ?? new List<string>();

			foreach (var nodeId in nodesToValidate)
			{
				if (!_storageManager.StorageAppliances.TryGetValue(nodeId, out var node))
				{
					_logger.Error($"Node not found [NodeId:{nodeId}]");
					return new DtoOperationResult(
							false,
							"Node not found [NodeId:" + nodeId + "]",
							new DtoValidateNodesResult(DtoValidateNodeState.NodeNotFound, string.Format(Error.ERR_MSG_NODE_ID_NOT_FOUND, nodeId)));
				}

				// License presence is checked before the HA flag, so a node lacking both reports
				// NodeHaveNotLicense.
				if (!node.IsLicensedAsync().GetAwaiter().GetResult())
				{
					_logger.Error($"License not installed [NodeId:{nodeId}, license installed: {node.IsLicensedAsync().GetAwaiter().GetResult()}'] ");
					return new DtoOperationResult(
							false,
							"License on node don't installed",
							new DtoValidateNodesResult(
									DtoValidateNodeState.NodeHaveNotLicense,
									string.Format(Error.ERR_MSG_LICENSE_NOT_INSTALLED, node.HostName)));
				}

				if (!node.IsHaLicensedAsync().GetAwaiter().GetResult())
				{
					_logger.Error($"License on node don't have HA flag [NodeId:{nodeId}, license installed: {node.IsLicensedAsync().GetAwaiter().GetResult()},flags: '{string.Join(",", node.GetLicensedPluginsAsync().GetAwaiter().GetResult())}'] ");
					return new DtoOperationResult(
							false,
							"License on node don't have HA flag [NodeId:" + nodeId + "]",
							new DtoValidateNodesResult(
									DtoValidateNodeState.NodeHaveNotHAFlag,
									string.Format(Error.ERR_MSG_LICENSE_HAVENOT_HA_FLAG, node.HostName)));
				}

				var license = node.GetLicenseAsync(context).GetAwaiter().GetResult();

				// Compares against today's local date, so a license whose ExpirationDate is today
				// still passes; a null date never expires.
				if (license.ExpirationDate != null && license.ExpirationDate < DateTime.Now.Date)
				{
					return new DtoOperationResult(
							false,
							string.Format(Error.ERR_MSG_LICENSE_IS_EXPIRED, node.HostName),
							new DtoValidateNodesResult(
									DtoValidateNodeState.LicenseExpired,
									string.Format(Error.ERR_MSG_LICENSE_IS_EXPIRED, node.HostName)));
				}

				// Проверка на совпадение лицензий на нодах
				if (string.IsNullOrEmpty(licenseId))
				{
					licenseId = license.LicenseID.ToString();
				}

				if (license.LicenseID.ToString() != licenseId)
				{
					return new DtoOperationResult(
							false,
							string.Format(Error.ERR_MSG_LICENSE_INVALID, node.HostName),
							new DtoValidateNodesResult(
									DtoValidateNodeState.InvalidLicense,
									string.Format(Error.ERR_MSG_LICENSE_INVALID, node.HostName)));
				}

				// Проверка лимита по серверам
				if (license.ServersPerLicense != 0)
				{
					// Runs only for a nonzero limit. For example, 2 allowed servers with 3 nodes
					// fails with InvalidLicense, since the count covers all requested nodes.
					if (license.ServersPerLicense < nodesToValidate.Count)
					{
						return new DtoOperationResult(
								false,
								string.Format(Error.ERR_MSG_LICENSE_NODES_LIMITED, nodesToValidate.Count, license.ServersPerLicense),
								new DtoValidateNodesResult(
										DtoValidateNodeState.InvalidLicense,
										string.Format(Error.ERR_MSG_LICENSE_NODES_LIMITED, nodesToValidate.Count, license.ServersPerLicense)));
					}
				}

				// Used and maximum capacity default to 0, and a maximum of 0 disables the capacity
				// check.
				long allDiskSizeBytes = license?.UsedStorageCapacityBytes ?? 0;
				long storageCapacity = license?.MaxStorageCapacityBytes ?? 0;
				_logger.Info($"ValidateLicenseCapacity: storage capacity: {storageCapacity} new size: {requiredSizeBytes}, all disk size: {allDiskSizeBytes}");
				// Проверка лимита по объему
				if (!localStorageNodes.Contains(nodeId) && storageCapacity != 0 && license.HALimited)
				{
					// For example, with a maximum of 1000, 600 used and 500 required, the sum 1100
					// exceeds the maximum and the node fails; this applies only to HALimited
					// licenses.
					if (requiredSizeBytes + allDiskSizeBytes > storageCapacity)
					{
						_logger.Error($"{Error.ERR_MSG_STORAGE_CAPACITY_LICENSE_EXCEEDED} [NodeId: {nodeId}, {storageCapacity} < {requiredSizeBytes} + {allDiskSizeBytes}]");
						return new DtoOperationResult(
								false,
								Error.ERR_MSG_STORAGE_CAPACITY_LICENSE_EXCEEDED,
								new DtoValidateNodesResult(
										DtoValidateNodeState.LicenseStorageCapacityExceeded,
										Error.ERR_MSG_STORAGE_CAPACITY_LICENSE_EXCEEDED));
					}
				}
			}

			return CreateSuccessNodesValidationResult();
		}

		/// <summary>
		/// Builds a completed result from a Valid network result; AvailableVolumes stays null when
		/// no list is passed, as in the hardware and license checks.
		/// </summary>
		protected DtoOperationResult CreateSuccessNodesValidationResult(List<DtoCompatibleVolumes> compatibleVolumes = null)
		{
			var result = DtoValidateNodesResult.GetDto(Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoNetworkValidationResult.Valid());
			result.AvailableVolumes = compatibleVolumes;

			return DtoOperationResult.Completed(result, true);
		}

		/// <summary>
		/// Copies only Result and Message from the warning into a new DtoNetworkValidationResult
		/// before wrapping it, then attaches the volumes.
		/// </summary>
		protected DtoOperationResult CreateWarningNodesValidationResult(DtoNetworkValidationResult warning, List<DtoCompatibleVolumes> compatibleVolumes = null)
		{
			var result = DtoValidateNodesResult.GetDto(new Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoNetworkValidationResult
			{
				Result = warning.Result,
				Message = warning.Message,
			});
			result.AvailableVolumes = compatibleVolumes;

			return DtoOperationResult.Completed(result, true);
		}

		/// <summary>
		/// Takes bytes and returns whole GiB, truncating, e.g. 17179869184 gives
		/// 16.
		/// </summary>
		internal static int BytesToGb(long sizeInBytes)
		{
			return (int)(sizeInBytes / 1024 / 1024 / 1024);
		}
	}
}
