using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance;
using Swashbuckle.AspNetCore.Annotations;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// Handle requests to environment node.
    /// </summary>
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("api/v{version:apiVersion}/managedappliances")]
    public class AppliancesController : Controller
    {
        private readonly IStorageNodesServiceProvider _applianceService;
        private readonly IResourceMonitorService _resourceMonitorService;

        /// <summary>
        ///     Initialize controller by StorageNodesServiceProvider and ResourceMonitorService.
        /// </summary>
        /// <param name="applianceService">StorageNodesServiceProvider service provider.</param>
        /// <param name="resourceMonitorService">Resource monitor service.</param>
        public AppliancesController(IStorageNodesServiceProvider applianceService, IResourceMonitorService resourceMonitorService)
        {
            _applianceService = applianceService;
            _resourceMonitorService = resourceMonitorService;
        }

        /// <summary>
        /// Return storage appliance(s) information.
        /// If node id wasn't passed application should return information about all nodes.
        /// </summary>
        /// <param name="id">Id of node which information should be returned.</param>
        /// <param name="includeNetworkAdapters">
        ///     Include network adapters into response.
        ///     If includeNetworkAdapters=false: NetworkAdapters will not be returned and HighAvailabilityAdapters will be an empty list.
        /// </param>
        /// <param name="includeSshInfo">Include ssh connection status into response.</param>
        /// <param name="includeHardwareInfo">Include hardware info into response.</param>
        /// <returns>Return list if storage appliances or storage appliance.</returns>
        /// <response code="200">Returns information about storage appliance(s).</response>
        /// <response code="401">Not Found: no such endpoint.</response>
        [ProducesResponseType(typeof(CollectionContainer<StorageNode>), 200)]
        [ProducesResponseType(typeof(string), 401)]
        [SwaggerResponse(401, Description = "Not Found: no such endpoint", Type = typeof(string))]
        [LocalhostWithoutAuthorize]
        [Route("")]
        [HttpGet]
        public IActionResult GetAppliances([FromQuery] string id = null, [FromQuery] bool includeNetworkAdapters = true, [FromQuery] bool includeSshInfo = false, [FromQuery] bool includeHardwareInfo = false)
        {
            // A null id is passed through unchanged, and the service then returns every node
            // rather than a single one.
            IEnumerable<StorageNode> storageNodes = _applianceService.GetStorageNodes(id, includeNetworkAdapters, includeSshInfo, includeHardwareInfo);
            // The self link names the whole StorageNode collection even when the id narrows it to
            // one node, so clients see the same link in either case.
            var selfLink = ResourceDescriptionProvider.GetResourceId<StorageNode>();
            var result = new CollectionContainer<StorageNode>(storageNodes, selfLink);
            return Ok(result);
        }

        /// <summary>
        /// Fix connectivity with the rest of datastore (vhost issue).
        /// </summary>
        /// <returns>Result of fix connectivity</returns>
        [Route("reAdd")]
        [Authorize]
        [HttpPost]
        [ProducesResponseType(typeof(List<string>), 200)]
        public IActionResult FixConnectivity([FromBody] FixConnectivityData connectivityData)
        {
            FixConnectivityInfo fixResult = _applianceService.FixConnectivity(connectivityData);
            return Ok(fixResult);
        }

        /// <summary>
        /// Add storage appliance.
        /// </summary>
        /// <param name="credentials">Adding storage appliance info and option for join to cluster.</param>
        /// <response code="201">Job for adding successfully added.</response>
        /// <response code="400">Some parameters are invalid.</response>
        [Route("")]
        [Authorize]
        [HttpPost]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(IEnumerable<string>), 400)]
        public IActionResult AddAppliance([FromBody] ApplianceCredentials credentials)
        {
            // The 400 body is a flat list of every validation error message, with no field names,
            // which matches the IEnumerable<string> declared for 400.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState.Values.SelectMany(x => x.Errors.Select(a => a.ErrorMessage)));
            }

            // The append runs as a background task, so the 201 only means the task was queued. Its
            // Location header is relative, "tasks/" plus the task id.
            AsyncOperationResult response = _applianceService.AddStorageAppliance(credentials);
            return Created("tasks/" + response.Id, response);
        }

        /// <summary>
        ///     Delete storage from the storage node(s) or storage cluster.
        /// </summary>
        /// <param name="deleteAppliance">
        ///     Set of nodes and desired action.
        ///     [ "detach" - remove the nodes from the cluster.
        ///     "reinstall" - reinstall MiveRel package on nodes, remove from the cluster (if are in the one).
        ///     "remove" - remove all the data from the node and the local host and deinstall the MiveRel package.]
        /// </param>
        /// <response code="201">Job for deleting successfully added.</response>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [Route("")]
        [HttpDelete]
        [Authorize]
        public IActionResult DeleteAppliance([FromBody] DeleteAppliance deleteAppliance)
        {
            // The same flattened error list as AddAppliance is returned here, so clients can share
            // one parser for both.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState.Values.SelectMany(x => x.Errors.Select(a => a.ErrorMessage)));
            }

            // The detach, reinstall and remove actions all run as one background task. The caller
            // has to poll the returned tasks location to learn the outcome.
            AsyncOperationResult response = _applianceService.DeleteStorageAppliance(deleteAppliance);
            return Created("tasks/" + response.Id, response);
        }

        /// <summary>
        ///     Checks compability for adding storage node.
        /// </summary>
        /// <param name="nodeId">Node id</param>
        /// <param name="credentials">Node credentials for connection from console.</param>
        /// <response code="200">Storage appliance check successfully finished.</response>
        /// <response code="400">Some parameters are invalid.</response>
        [Route("{nodeId}/check/compatibility/")]
        [Authorize]
        [HttpPost]
        [ProducesResponseType(typeof(ApplianceCompability), 200)]
        [ProducesResponseType(typeof(IEnumerable<string>), 400)]
        public IActionResult CheckCompability(string nodeId, [FromBody] ApplianceCredentials credentials)
        {
            // Validation runs only on the credentials body; nodeId comes from the route and is not
            // checked here.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState.Values.SelectMany(x => x.Errors.Select(a => a.ErrorMessage)));
            }

            ApplianceCompability response = _applianceService.CheckCompatibility(nodeId, credentials);
            return Ok(response);
        }

        /// <summary>
        ///     Get resource statistic for resource group.
        /// </summary>
        /// <param name="nodeId">Node id</param>
        /// <param name="resourceGroup">Resource group</param>
        /// <param name="query">Query parameters: name of statistic, period of statistic(start and delta)</param>
        /// <response code="200">Return statistic.</response>
        /// <response code="204">No statistic for this resource group. Empty response.</response>
        /// <response code="401">Not Found: no such endpoint.</response>
        /// <response code="404">Not found. Bad guid.</response>
        [Route("{nodeId}/resourcemonitor/{resourceGroup}/query")]
        [Authorize]
        [HttpPost]
        [ProducesResponseType(typeof(NodePerformance), 200)]
        [ProducesResponseType(typeof(string), 204)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 404)]
        public IActionResult GetResourceMonitorData(string nodeId, string resourceGroup, [FromBody] PerformanceDataQuery query)
        {
            // A missing body gets a bare 400 with no error list, unlike the ModelState branches
            // elsewhere in this controller.
            if (query == null)
            {
                return BadRequest();
            }

            NodePerformance response = _resourceMonitorService.GetResourceStatistic(nodeId, resourceGroup, query);

            // A null statistic becomes 204, not 404, so "no data for this group" is told apart
            // from a failed lookup.
            if (response == null)
            {
                return NoContent();
            }

            return Ok(response);
        }

        /// <summary>
        ///     Updates storage information for appliances in storage cluster.
        /// </summary>
        /// <param name="updateDataConfig">Storage update parameters.</param>
        /// <response code="201">Storage list successfully updated.</response>
        /// <response code="400">Some parameters are invalid.</response>
        [Route("updateStorageData")]
        [Authorize]
        [HttpPut]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(IEnumerable<string>), 400)]
        public IActionResult UpdateStorageData([FromBody] UpdateDataConfig updateDataConfig)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState.Values.SelectMany(x => x.Errors.Select(a => a.ErrorMessage)));
            }

            // The update is queued like add and delete, so the 201 points at a task and not at
            // finished data.
            AsyncOperationResult response = _applianceService.UpdateStorageData(updateDataConfig);
            return Created("tasks/" + response.Id, response);
        }

        /// <summary>
        /// The lock endpoints carry no summary. AcquireLock returns the LockIdentity with 201 and
        /// an empty location, and that identity's uid is what releaseLock expects.
        /// </summary>
        [Route("acquireLock")]
        [Authorize]
        [HttpPost]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(IEnumerable<string>), 400)]
        public IActionResult AcquireLock([FromBody] LockDescriptor lockDescriptor)
        {
            // A CommandExecutionException from taking the lock becomes 406, with the exception
            // message as the body. Any other exception propagates out.
            try
            {
                LockIdentity response = _applianceService.AcquireLock(lockDescriptor);
                return Created("", response);
            }
            catch (CommandExecutionException ex)
            {
                // The 406 status code is not listed in the ProducesResponseType attributes, so
                // generated clients will not know about it.
                return StatusCode(406, ex.Message);
            }
        }

        [Route("releaseLock/{lockUid}")]
        [Authorize]
        [HttpDelete]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(IEnumerable<string>), 400)]
        public IActionResult ReleaseLock(string lockUid)
        {
            // Release maps failures the same way acquire does: a CommandExecutionException becomes
            // 406 and a success is a plain 200 with no body.
            try
            {
                _applianceService.ReleaseLock(lockUid);
                return Ok();
            }
            catch (CommandExecutionException ex)
            {
                return StatusCode(406, ex.Message);
            }
        }
    }
}
