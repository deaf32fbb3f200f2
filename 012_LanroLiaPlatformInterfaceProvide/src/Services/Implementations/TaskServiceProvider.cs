/*
 * Wraps the plugin commands for tasks and maps their results to REST API task models. Each method
 * sends a named command with its arguments through ExecuteGetCommand and hands the returned DTOs
 * to Mapper.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Common.DTO;
using LanroLia.DTO;
using System.Linq;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services.Implementations
{
    /// <summary>
    /// Manages tasks.
    /// </summary>
    internal class TaskServiceProvider : DataServices.DataServiceAdapterBase, ITaskServiceProvider
    {
        public TaskServiceProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider)
            : base(sessionContext, pluginServiceProvider)
        {
        }

        public IEnumerable<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task> GetTasks()
        {
            // A null command result has no Items, so list stays null and the method returns an
            // empty sequence rather than null.
            var list = ExecuteGetCommand<DtoContainerList<DtoTask>>("GetTasks")?.Items;
            if (list != null)
            {
                // Each container item wraps its task in Value, which is unwrapped before mapping.
                return Mapper.MapItems<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task>(list.Select(c => c.Value));
            }
            return Enumerable.Empty<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task>();
        }

        public IEnumerable<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task> GetTasks(RENVITEC.InterfaceProvider.Rest.Api.Models.PaginationParams pagination, string nodeId)
        {
            // The REST pagination parameters are mapped to the plugin DTO first, and nodeId is
            // passed through as is. Missing data gives an empty sequence, as in the overload
            // above.
            var list = ExecuteGetCommand<DtoContainerList<DtoTask>>("GetPagedTasks", Mapper.Map<DtoPaginationParams>(pagination), nodeId)?.Items;
            if (list != null)
            {
                return Mapper.MapItems<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task>(list.Select(c => c.Value));
            }
            return Enumerable.Empty<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task>();
        }

        public RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task GetTask(string taskId)
        {
            var task = ExecuteGetCommand<DtoTask>("GetTask", taskId);
            return Mapper.Map<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task>(task);
        }

        public bool CancelTask(string taskId)
        {
            var response = ExecuteGetCommand(nameof(CancelTask), taskId);
            // If the response has no DtoOperationResult, the null-conditional chain falls back to
            // false, so only an explicit success reports true.
            return response.GetResult<DtoOperationResult>()?.Successfully ?? false;
        }
    }
}
