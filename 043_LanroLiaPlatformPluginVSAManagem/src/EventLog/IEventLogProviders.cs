using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// The events of the partner nodes.
    /// </summary>
    internal interface IRemoteEventsProvider
    {
        Task<DtoCollectionPage<VsaEventLog>> GetEventsFromRemoteNodes(DtoPaginationParams pagination, ICommandContext context);

        Task<DtoCollectionPage<VsaEventLog>> GetRemoteEvents(DtoPaginationParams pagination, string nodeId, ICommandContext context);
    }
}

namespace LanroLia.Platform.Plugin.VSAManagement.EventLog
{
    /// <summary>
    /// The newest events of all nodes, kept in memory.
    /// </summary>
    internal interface ICommonEventLogCache
    {
        Task<DtoCollectionPage<VsaEventLog>> GetEvents(DtoPaginationParams pagination, string nodeId, ICommandContext context);
    }
}
