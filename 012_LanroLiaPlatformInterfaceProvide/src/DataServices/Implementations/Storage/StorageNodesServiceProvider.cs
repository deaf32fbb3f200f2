/*
 * Exposes storage-node operations by turning each call into a named command run through the base
 * adapter. Request models are mapped to DTOs before the call, and DTO results are mapped back
 * afterwards. Several operations first call GetStorageNodes to find the node they act on and
 * describe it in an EntityDescriptor. When no node is found, they fall back to the id from the
 * request. Queries use get commands, while changes run referenced commands, either as tasks that
 * return AsyncOperationResult or synchronously for a task with a mapped result. Lock calls target
 * the node flagged as local.
 */
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.Data.Model;
using LanroLia.Common.DTO;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.DistributedLock;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using static LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.VSACommandMetadata;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Utils;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using Command = LanroLia.Common.Command;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Storage
{
  /// <summary>
  /// Provide service the storage nodes.
  /// </summary>
  internal class StorageNodesServiceProvider : DataServiceAdapterBase, IStorageNodesServiceProvider
  {

    /// <summary>
    /// Holds no state of its own; the session context and plugin service provider go straight to
    /// the base adapter.
    /// </summary>
    public StorageNodesServiceProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider):base(sessionContext, pluginServiceProvider)
    {
    }

    public ApplianceCompability CheckCompatibility(string nodeId, ApplianceCredentials credentials)
    {
      // The credentials are mapped to their DTO before they are sent, and the compatibility DTO is
      // mapped back to the public model.
      DtoApplianceCompability dto = ExecuteGetCommand<DtoApplianceCompability>("CheckCompatibilty", nodeId, Mapper.Map<DtoApplianceCredentials>(credentials));
      return Mapper.Map<ApplianceCompability>(dto);
    }

    /// <summary>
    /// Retrieves all storage nodes in the storage reference.
    /// </summary>
    public IEnumerable<StorageNode> GetStorageNodes(
        string nodeId,
        bool includeNetworkAdapters,
        bool includeSshInfo,
        bool includeHardwareInfo)
    {
      // The three flags are passed positionally after nodeId, so their order must match the
      // argument order the command expects.
      var commandResult =
          this.ExecuteGetCommand(
          "GetStorageNodes",
          nodeId,
          includeNetworkAdapters,
          includeSshInfo,
          includeHardwareInfo);

      // The null-conditional and the `as` cast give null, not an exception, when there is no
      // command result or when the value is not a DtoList<DtoStorageNode>.
      var nodes = (commandResult?.GetResult<DtoOperationResult>().Value as DtoList<DtoStorageNode>);


      // The result is lazy, so mapping runs on each enumeration, using the static components
      // mapper rather than the base Mapper. A null list becomes an empty sequence.
      return nodes?
      .Items
      .Select(p => VSAManagmentRestProvider._componentsModelMapper.Map<StorageNode>(p)) ?? Enumerable.Empty<StorageNode>();
    }

    /// <summary>
    /// Add a new storage appliance to the storage management.
    /// </summary>
    /// <param name="appliance">The information for the new storage appliance.</param>
    public AsyncOperationResult AddStorageAppliance(ApplianceCredentials appliance)
    {
      // No node record exists yet, so the IP serves as both the entity id and the entity name.
      var entity = new EntityDescriptor()
        {
          EntityId = appliance.Ip,
          EntityTypeInfo = VSACommandEntityType.Appliance,
          EntityName = appliance.Ip
        };

      // Runs as a task and returns its AsyncOperationResult at once. The "ADD_APPLIANCE" key is
      // shared with AddAppliance.
      return this.ExecuteReferencedTaskCommand(
          "AddStorageAppliance",
          "ADD_APPLIANCE",
          entity,
          Mapper.Map<DtoApplianceCredentials>(appliance));
    }

    public FixConnectivityInfo FixConnectivity(FixConnectivityData connectivityData)
    {
      // Fetches every node with a null id and no extra details, only to resolve the names of the
      // requested ids.
      var storageNodes = GetStorageNodes(null, false, false, false);
      // Ids with no matching node add no name. For example, NodeIds ["a","b"] where only "a"
      // exists gives EntityId "a, b" but only a's name.
      var nodeName = storageNodes.Where(a => connectivityData.NodeIds.Any(nodeId => a.Id.Equals(nodeId))).Select(x=>x.NodeName);
      var entity = new EntityDescriptor()
      {
        EntityId = StringUtil.JoinFilter(", ", connectivityData.NodeIds),
        EntityTypeInfo = VSACommandEntityType.Appliance,
        EntityName = StringUtil.JoinFilter(", ", nodeName)
      };

      // Runs synchronously for the task, so the mapped connectivity result is available when the
      // call returns.
      var result = this.ExecuteReferencedCommand<DtoFixConnectivityInfo>("FixConnectivity", "FIX_CONNECTIVITY", Command.CommandExecutionType.SynchronousForTask, entity, Mapper.Map<DtoFixConnectivityData>(connectivityData));

      return Mapper.Map<FixConnectivityInfo>(result);
    }

    public JoinSettings GetJoinSettings()
    {
      var dto = ExecuteGetCommand<DtoJoinSettings>("GetJoinSettings");
      return Mapper.Map<JoinSettings>(dto);
    }

    public JoinPartnerToken GetJoinPartnerToken(GetJoinPartnerToken partner)
    {
      var dto = ExecuteGetCommand<DtoJoinPartnerToken>("GetJoinPartnerToken", Mapper.Map<DtoGetJoinPartnerToken>(partner));
      return Mapper.Map<JoinPartnerToken>(dto);
    }

    public AddAppliance AddAppliance(string nodeId, AddAppliance appliance)
    {
      var entity = new EntityDescriptor()
      {
        EntityId = appliance.Ip,
        EntityTypeInfo = VSACommandEntityType.Appliance,
        EntityName = appliance.Ip
      };

      // Unlike AddStorageAppliance, this sends "JoinRequest" with the target nodeId and waits
      // synchronously, returning the mapped reply.
      var dto = ExecuteReferencedCommand<DtoAddAppliance>("JoinRequest", "ADD_APPLIANCE", Command.CommandExecutionType.SynchronousForTask, entity, nodeId, Mapper.Map<DtoAddAppliance>(appliance));
      return Mapper.Map<AddAppliance>(dto);
    }

    /// <summary>
    /// Removes the storage appliance.
    /// </summary>
    /// <param name="deleteAppliance">Delete appliance request data.</param>
    public AsyncOperationResult DeleteStorageAppliance(DeleteAppliance deleteAppliance)
    {
      // Looks up the appliance by its id, and only the first returned node is used.
      var storageNodes = this.GetStorageNodes(deleteAppliance.ApplianceId, false, false, false);
      var storageNode = storageNodes.FirstOrDefault();

      // If the lookup returned nothing, ApplianceId fills both the id and the name, so the
      // descriptor is never empty.
      var entity = new EntityDescriptor()
      {
        EntityId = storageNode?.Id ?? deleteAppliance.ApplianceId,
        EntityTypeInfo = VSACommandEntityType.Appliance,
        EntityName = storageNode?.NodeName ?? deleteAppliance.ApplianceId
      };

      return this.ExecuteReferencedTaskCommand(
          "DeleteStorageAppliance",
          "DELETE_APPLIANCE",
          entity,
          Mapper.Map<DtoDeleteAppliance>(deleteAppliance));
    }

    public ValidateNodesResult ValidateNodes(HaValidateConfigParams haValidateConfigParams)
    {
      // Only the entity type is set; no single node id or name is attached.
      var entity = new EntityDescriptor()
      {
        EntityTypeInfo = VSACommandEntityType.Appliance
      };

      // Uses the internal variant without validation, unlike the other commands here, and maps the
      // DTO result back.
      var result = this.ExecuteInternalReferencedCommandWithoutValidation<DtoValidateNodesResult>(
          "ValidateNodes",
          "VALIDATE_NODES",
          Command.CommandExecutionType.SynchronousForTask,
          entity,
          Mapper.Map<DtoHaValidateConfigParams>(haValidateConfigParams));
      return Mapper.Map<ValidateNodesResult>(result);
    }

    public AsyncOperationResult UpdateStorageData(UpdateDataConfig updateDataConfig)
    {
    var storageNodes = this.GetStorageNodes(updateDataConfig.NodeId, false, false, false);
    // An exact id match is preferred; otherwise the local node is used. With NodeId "x" unknown,
    // the local node's id replaces "x" in EntityId.
    var storageNode = storageNodes.FirstOrDefault(p => p.Id == updateDataConfig.NodeId) 
        ?? storageNodes.FirstOrDefault(p => p.IsLocal);
    // EntityName is empty when neither lookup finds a node, while EntityId then keeps the
    // requested NodeId.
    var entity = new EntityDescriptor
    {
        EntityId = storageNode?.Id ?? updateDataConfig.NodeId,
        EntityTypeInfo = VSACommandEntityType.Appliance,
        EntityName = storageNode?.NodeName ?? string.Empty
    };

      // Uses the invisible task variant and returns its AsyncOperationResult.
      return this.ExecuteReferencedInvisibleTaskCommand("UpdateStorageData"
          , "UPDATE_STORAGE_DATA"
          , entity
          , Mapper.Map<DtoUpdateDataConfig>(updateDataConfig));
    }

    public LockIdentity AcquireLock(LockDescriptor lockDescriptor)
    {
      /*
       Fetch the local node Id because this method cannot be called on the
       client end.
       */

      var storageNodes = this.GetStorageNodes(string.Empty, false, false, false);

      // Only the node flagged IsLocal is used. If there is none, EntityId is null and EntityName
      // is empty.
      var storageNode = storageNodes.FirstOrDefault(p => p.IsLocal);

      var entity = new EntityDescriptor()
      {
        EntityId = storageNode?.Id,
        EntityTypeInfo = VSACommandEntityType.Appliance,
        EntityName = storageNode?.NodeName ?? string.Empty
      };

      // Passes an empty operation key, runs synchronously for the task, and maps the lock DTO back
      // to a LockIdentity.
      var result = this.ExecuteInternalReferencedCommand<DtoLockIdentity>("AcquireLock", string.Empty
                 , Command.CommandExecutionType.SynchronousForTask
                 , entity
                 , Mapper.Map<DtoLockDescriptor>(lockDescriptor));

      return Mapper.Map<LockIdentity>(result);
    }

    public void ReleaseLock(string lockUid)
    {
      /*
       Fetch the local node Id because this method cannot be called on the
       client end.
       */

      var storageNodes = this.GetStorageNodes(string.Empty, false, false, false);

      // Repeats AcquireLock's local-node lookup so that release describes the same node.
      var storageNode = storageNodes.FirstOrDefault(p => p.IsLocal);

      var entity = new EntityDescriptor()
      {
        EntityId = storageNode?.Id,
        EntityTypeInfo = VSACommandEntityType.Appliance,
        EntityName = storageNode?.NodeName ?? string.Empty
      };

      // The lock id is passed as-is without mapping, and the command's result is discarded.
      this.ExecuteInternalReferencedCommand(
          "ReleaseLock",
          string.Empty,
          Command.CommandExecutionType.SynchronousForTask,
          entity,
          lockUid);
    }
  }
}
