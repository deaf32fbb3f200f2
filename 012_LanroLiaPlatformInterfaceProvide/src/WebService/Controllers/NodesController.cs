/*
 * Exposes the endpoints for joining nodes to the storage cluster and removing them from it, each
 * hidden from API description and requiring authorization. Every action hands its input to the one
 * injected storage nodes service and wraps the reply, and the controller keeps no state of its own
 * between calls. The three actions with bodies first reject invalid model state with 400 and a
 * flat list of messages. Removal answers 201 with a tasks location.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using System.Collections.Generic;
using System.Linq;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("api/v{version:apiVersion}/storage/nodes")]
    public class NodesController : ControllerBase
    {
        /// <summary>
        /// Assigned once by the constructor through dependency injection; every action delegates
        /// through it.
        /// </summary>
        private IStorageNodesServiceProvider _applianceService;

        public NodesController(IStorageNodesServiceProvider storageNodesService)
        {
            _applianceService = storageNodesService;
        }

        /// <summary>
        /// Get settings related to joining a node to the cluster
        /// </summary>
        /// <response code="200">Join settings</response>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("joinSettings")]
        [Authorize]
        [ProducesResponseType(typeof(JoinSettings), 200)]
        [ProducesResponseType(404)]
        public IActionResult GetJoinSettings()
        {
            // No input is checked here; the service's settings are returned as they are.
            var result = _applianceService.GetJoinSettings();

            return Ok(result);
        }

        /// <summary>
        /// Get join partner token
        /// </summary>
        /// <response code="200">GetJoinPartnerToken result</response>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [Route("joinPartnerToken")]
        [Authorize]
        [ProducesResponseType(typeof(JoinPartnerToken), 200)]
        [ProducesResponseType(typeof(IEnumerable<string>), 400)]
        public IActionResult GetJoinPartnerToken([FromBody] GetJoinPartnerToken partner)
        {
            if (!ModelState.IsValid)
            {
                // Collects the messages of all invalid fields into one flat list, so two fields
                // with one error each give a two-string array, and the service is never called.
                return BadRequest(ModelState.Values.SelectMany(x => x.Errors.Select(a => a.ErrorMessage)));
            }

            var result = _applianceService.GetJoinPartnerToken(partner);

            return Ok(result);
        }

        /// <summary>
        /// Add node to cluster
        /// </summary>
        /// <response code="200">addAppliance result</response>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [Route("{nodeId}/add")]
        [Authorize]
        [ProducesResponseType(typeof(AddAppliance), 200)]
        [ProducesResponseType(typeof(IEnumerable<string>), 400)]
        public IActionResult AddAppliance(string nodeId, [FromBody] AddAppliance appliance)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState.Values.SelectMany(x => x.Errors.Select(a => a.ErrorMessage)));
            }

            // The route id and the body go to the service separately; nothing here checks that
            // they describe the same node.
            var result = _applianceService.AddAppliance(nodeId, appliance);

            return Ok(result);
        }

        /// <summary>
        /// Remove node from cluster
        /// </summary>
        /// <response code="201">Async operation result with Task Id and status. </response>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpDelete]
        [Route("{nodeId}/remove")]
        [Route("{nodeId}/removeNode")]
        [Authorize]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        public IActionResult DeleteStorageAppliance(string nodeId, [FromBody] DeleteAppliance deleteAppliance)
        {
            if (!ModelState.IsValid)
            {
                // This is the same flat error list as in the other actions, and it is returned
                // before the route id is copied into the body.
                return BadRequest(ModelState.Values.SelectMany(x => x.Errors.Select(a => a.ErrorMessage)));
            }

            // The route names the node to remove.
            deleteAppliance.ApplianceId = nodeId;
            var result = _applianceService.DeleteStorageAppliance(deleteAppliance);

            // The location joins 'tasks/' with the result's Id, so an Id of 42 gives 'tasks/42',
            // pointing at the removal's task.
            return Created("tasks/" + result.Id, result);
        }
    }
}
