using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using Swashbuckle.AspNetCore.Annotations;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    ///     Handle requests to disks.
    /// </summary>
    [Authorize]
    [ApiController]
    [ApiVersion("1.0")]
    [Route("api/v{version:apiVersion}/disks")]
    public class DisksController : ControllerBase
    {
        private readonly IPhysicalDisksProvider _physicalDisksProvider;

        /// <summary>
        ///     Initialize controller by PhysicalDiskService.
        /// </summary>
        /// <param name="physicalDisksProvider">PhysicalDisksProvider service provider.</param>
        public DisksController(IPhysicalDisksProvider physicalDisksProvider)
        {
            _physicalDisksProvider = physicalDisksProvider;
        }

        /// <summary>
        /// Return physical disks.
        /// </summary>
        /// <param name="nodeId">Node Id.</param>
        /// <returns>Return physical disks on storage node.</returns>
        /// <response code="200">Return list of physical disks.</response>
        [ProducesResponseType(typeof(CollectionContainer<PhysicalDisk>), 200)]
        [ProducesResponseType(typeof(string), 401)]
        [Authorize]
        [SwaggerResponse(401, Description = "Not Found: no such endpoint", Type = typeof(string))]
        [Route("")]
        [HttpGet]
        public IActionResult GetPhysicalDisks([FromQuery] string nodeId)
        {
            // The nodeId query parameter is optional, so it may be null when it is not supplied,
            // and it is passed to the provider as it is.
            var physicalDisks = _physicalDisksProvider.GetPhysicalDisks(nodeId);
            // The self link is scoped to nodeId, so the collection link changes with the node that
            // was queried.
            var selfLink = ResourceDescriptionProvider.GetResourceId<PhysicalDisk>(nodeId);
            var result = new CollectionContainer<PhysicalDisk>(physicalDisks, selfLink);
            return Ok(result);
        }

        /// <summary>
        /// Rescan physical disks.
        /// </summary>
        /// <param name="rescanDisksParams">Parameters to scan physical disks.</param>
        /// <returns>Result of rescaning.</returns>
        /// <response code="201">Scaning result for physical disks.</response>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 401)]
        [Authorize]
        [SwaggerResponse(401, Description = "Not Found: no such endpoint", Type = typeof(string))]
        [Route("rescan")]
        [HttpPost]
        public IActionResult RescanPhysicalDisks([FromBody] RescanDisksParams rescanDisksParams)
        {
            // rescanDisksParams is read without a null check. A missing body makes this line throw
            // instead of returning 400.
            var fileResult = _physicalDisksProvider.RescanPhysicalDisks(rescanDisksParams.NodesIds);
            // This result exposes Id, while the wipe and delete results use TaskId. Both form the
            // same relative tasks location.
            return Created("tasks/" + fileResult.Id, fileResult);
        }

        /// <summary>
        /// Wipes disks.
        /// </summary>
        /// <param name="wipeDiskParams">Parameters to wipe disks.</param>
        /// <returns>Result of wipe action.</returns>
        /// <response code="201">Physical disks were wiped with parameters.</response>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 401)]
        [Authorize]
        [SwaggerResponse(401, Description = "Not Found: no such endpoint", Type = typeof(string))]
        [Route("wipe")]
        [HttpPost]
        public IActionResult WipeDisks([FromBody] WipeDisksParams wipeDiskParams)
        {
            // Wiping runs as a task; the 201 confirms only that the task was queued, not that any
            // disk was wiped.
            var fileResult = _physicalDisksProvider.WipeDisks(wipeDiskParams);
            return Created("tasks/" + fileResult.TaskId, fileResult);
        }

        /// <summary>
        /// Delete disks.
        /// </summary>
        /// <param name="deleteDiskParams">Parameters to delete disks.</param>
        /// <returns>Result of Delete action.</returns>
        /// <response code="201">Delete success.</response>
        /// <response code="400">Disk deletion cannot start. Free storage space on another node(s) is not sufficient. At least {$Should have in stock} is required to start deletion.</response>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("")]
        [HttpDelete]
        [Authorize]
        public IActionResult DeleteDisks([FromBody] DeleteDiskParams deleteDiskParams)
        {
            // A shortage of free space on the other nodes is documented as a 400, but no such
            // branch exists here. Any such rejection has to come from the provider.
            var fileResult = _physicalDisksProvider.DeleteDisks(deleteDiskParams);
            return Created("tasks/" + fileResult.TaskId, fileResult);
        }
    }
}
