/*
 * Implements IVSAManager with a placeholder whose two operations, resource statistics and widget
 * queries, throw NotImplementedException on every call. Only GetWidgets is marked as a plugin
 * command handler.
 */
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    internal class StubVSAManagerPlugin : IVSAManager
    {
        public DtoOperationResult GetResourceStatistic(string nodeId, string resourceGroup, DtoPerformanceDataQuery query, ICommandExecutionContext context)
        {
            throw new NotImplementedException();
        }

        [PluginCommandHandler]
        public DtoOperationResult GetWidgets(DtoWidgetQuery query, ICommandExecutionContext context)
        {
            throw new NotImplementedException();
        }
    }
}
