/*
 * Declares listing of a node's physical disks, plus rescan, wipe and delete operations that return
 * asynchronous results.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    public interface IPhysicalDisksProvider
    {
        IEnumerable<PhysicalDisk> GetPhysicalDisks(string nodeId);
        /// <summary>
        /// Takes several node ids, so one call can rescan disks on more than one node.
        /// </summary>
        AsyncOperationResult RescanPhysicalDisks(IEnumerable<string> nodesIds);
        AsyncOperationResult WipeDisks(WipeDisksParams wipeDiskParams);
        AsyncOperationResult DeleteDisks(DeleteDiskParams deleteDiskParams);
    }
}
