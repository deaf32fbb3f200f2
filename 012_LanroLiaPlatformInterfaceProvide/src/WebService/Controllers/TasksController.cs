using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Services;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// The tasks that the long-running operations answer with (their Location is "tasks/{id}").
    /// </summary>
    [Route("api/v{version:apiVersion}/tasks")]
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/json")]
    public class TasksController : Controller
    {
        private readonly ITaskServiceProvider _taskServiceProvider;

        public TasksController(ITaskServiceProvider taskServiceProvider)
        {
            _taskServiceProvider = taskServiceProvider;
        }

        /// <summary>
        /// Gets a page of the tasks of a node (all nodes when nodeId is empty).
        /// </summary>
        [Authorize]
        [HttpGet]
        public IActionResult GetTasks([FromQuery] PaginationParams pagination, string nodeId)
        {
            return Ok(_taskServiceProvider.GetTasks(pagination, nodeId));
        }

        /// <summary>
        /// Gets a task by its id; 404 when there is none.
        /// </summary>
        [Authorize]
        [HttpGet]
        [Route("{taskId}")]
        public IActionResult GetTask(string taskId)
        {
            var task = _taskServiceProvider.GetTask(taskId);
            return task == null ? NotFound() : Ok(task);
        }
    }
}
