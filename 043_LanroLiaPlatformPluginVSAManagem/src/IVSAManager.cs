/*
 * Two commands shared by the implementing classes: resource statistics for a node's resource
 * group, and widgets for a query, each answered as a DtoOperationResult.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// The commands both the plugin and its stub answer.
    /// </summary>
    internal interface IVSAManager
    {
        DtoOperationResult GetResourceStatistic(string nodeId, string resourceGroup, DtoPerformanceDataQuery query, ICommandExecutionContext context);

        DtoOperationResult GetWidgets(DtoWidgetQuery query, ICommandExecutionContext context);
    }
}
