/*
 * Gets performance statistics for one host and resource group: it maps the query to a DTO, runs a
 * get command and maps the reply back to NodePerformance.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;

using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
	class ResourceMonitorService : DataServiceAdapterBase, IResourceMonitorService
	{
		
		#region Initialization

		#region Constructors

		public ResourceMonitorService(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider)
			: base(sessionContext, pluginServiceProvider)
		{

		}

		#endregion


		#endregion


		#region Public methods
		public NodePerformance GetResourceStatistic(string hostId, string resourceGroup, PerformanceDataQuery query)
		{
			// hostId, resourceGroup and the mapped query are passed in that order as the arguments
			// of the GetResourceStatistic command.
			var statisticsGetResult = ExecuteGetCommand<DtoNodePerformance>("GetResourceStatistic"
				, hostId, resourceGroup, Mapper.Map<DtoPerformanceDataQuery>(query));

			return Mapper.Map<NodePerformance>(statisticsGetResult);
		}
		#endregion
	}
}
