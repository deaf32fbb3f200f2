using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.Services.Disks
{
    public interface IDiskManagmentService
    {
        /// <summary>
        /// Get identification of physical disks for this system 
        /// </summary>
        /// <param name="nodeId">Lanrolia id of a MiveRel service of an appliance</param>
        Task<List<StoragePhysicalDisk>> GetPhysicalDisksAsync(string nodeId, ICommandContext context);

        /// <summary>
        /// Wipes specified physical disks if possible
        /// </summary>
        /// <param name="wipeDisksStateParams">Parameters which contains appliance and disks which will be wiped</param>
        Task<DtoOperationResult> WipeDisksAsync(DtoWipeDisksParams wipeDisksStateParams, ICommandContext cmdContext);

        /// <summary>
        /// Rescan physical disks and update node params from selected nodes
        /// </summary>
        /// <param name="nodesIds">Nodes which physical disks should be rescaned</param>
        /// <returns>Operation result</returns>
        Task<DtoOperationResult> RescanPhysicalDisksAsync(IEnumerable<string> nodesIds, ICommandContext context);

        /// <summary>
        /// Delete disks from node params 
        /// </summary>
        /// <param name="deleteDisksParams">Parameters which contains appliance and disks which will be deleteed</param>
        /// <returns>Operation result</returns>
        Task<DtoOperationResult> DeleteDisksAsync(DtoDeleteDisksParams deleteDisksParams, ICommandContext cmdContext);
    }
}
