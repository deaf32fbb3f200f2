/*
 * Lists tasks, either all of them or one page for a node, fetches a task by id, and cancels one by
 * id. Task here is the Rest.Api model, not a threading task.
 */
using System.Collections.Generic;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services
{
  public interface ITaskServiceProvider
  {
    IEnumerable<Task> GetTasks();
    IEnumerable<Task> GetTasks( PaginationParams pagination, string nodeId );
    Task GetTask(string id);
    bool CancelTask(string id);
  }

}
