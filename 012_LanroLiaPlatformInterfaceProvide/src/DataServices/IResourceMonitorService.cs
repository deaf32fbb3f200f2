/*
 * Declares a single query that returns performance statistics for one node, narrowed by a resource
 * group and a performance data query.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public interface IResourceMonitorService
    {
        NodePerformance GetResourceStatistic(string hostId, string resourceGroup, PerformanceDataQuery query);
    }
}
