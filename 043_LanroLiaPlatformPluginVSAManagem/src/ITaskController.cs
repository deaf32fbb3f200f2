using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// The tasks of the nodes: a page of them (an empty node id means all nodes), one by id, and cancelling one.
    /// </summary>
    internal interface ITaskController
    {
        Task<IEnumerable<VsaTask>> GetTasksAsync(DtoPaginationParams pagination, string nodeId, ICommandContext context);

        DtoTask GetTask(string taskId);

        bool CancelTask(string taskId);
    }
}
