using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Network;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// All routes are versioned through the URL segment, for example api/v1.0/network/adapters.
    /// </summary>
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("api/v{version:apiVersion}/network")]
    public class NetworkController : Controller
    {
        private IHaNetworkService _haNetworkService;
        private INodeNetworkServiceProvider _nodeNetworkService;
        private readonly IVCenterPluginService _vCenterPluginService;
        private IEnvironmentInfoServiceProvider _envService;

        public NetworkController(INodeNetworkServiceProvider nodeNetworkService, IHaNetworkService haNetworkService,
            IVCenterPluginService vCenterPluginService, IEnvironmentInfoServiceProvider envService)
        {
            _nodeNetworkService = nodeNetworkService;
            _haNetworkService = haNetworkService;
            _vCenterPluginService = vCenterPluginService;
            _envService = envService;
        }

        /// <summary>
        /// Get information about the network associated with a specific node
        /// </summary>
        /// <response code="200">Network model. Content-Type: application/vnd.vsa.network.v1+json</response>
        /// <response code="204">No content. Node with the specified Id could not be found.</response>
        /// <response code="400">Bad request. Invalid nodeId parameter.</response>
        /// <response code="401">Unauthorized. Missing token or unauthenticated request.</response>
        /// <response code="403">Forbidden. Insufficient permissions.</response>
        /// <response code="500">Internal server error. Message contains additional details.</response>
        [HttpGet]
        [Route("adapters")]
        [Authorize]
        [ProducesResponseType(typeof(NetworkAdapter), 200)]
        [ProducesResponseType(typeof(string), 204)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 403)]
        [ProducesResponseType(typeof(string), 500)]
        public virtual IActionResult GetNodeNetwork([FromQuery]string nodeId = null)
        {
            // A null result means no adapters are known for the node and produces a 404.
            var networkAdapter = _nodeNetworkService.GetNodeNetwork(nodeId);
            if (networkAdapter == null)
            {
                return NotFound();
            }

            // The adapters are wrapped in a collection container tagged with the NetworkAdapter
            // resource id.
            var response = new CollectionContainer<NetworkAdapter>(networkAdapter,
                ResourceDescriptionProvider.GetResourceId<NetworkAdapter>());

            return Ok(response);
        }

        /// <summary>
        /// Change node's network.
        /// </summary>
        /// <response code="201">Async operation result with Task Id and status. </response>
        /// <response code="400">Bad request. Invalid request. Message contains additional details</response>
        /// <response code="401">Unauthorized. Missing token or unauthenticated request.</response>
        [Route("adapters")]
        [HttpPost]
        [Authorize]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        public IActionResult ChangeNodesNetworkAdapterSettings(
            [Required, FromBody] NodesNetworkAdapterSettings nodesAdapterSettings)
        {
            // The change starts first, so the vCenter notification below can reference its task
            // id.
            AsyncOperationResult result = _nodeNetworkService.ChangeNodesNetworkAdapterSettings(nodesAdapterSettings);

            // Notify vCenter
            try {
                // Null-conditional access means a missing environment service or environment skips
                // the notification.
                var currentNodeId = _envService?.Environment?.GetNodeId();

                if (!String.IsNullOrEmpty(currentNodeId))
                {
                    // Only the node this service runs on matters, since only its management
                    // address affects the plugin.
                    var nodeIP = nodesAdapterSettings.NodeNetworkAdapterSettings.FirstOrDefault(t => t.NodeId == currentNodeId);

                    if (nodeIP != null)
                    {
                        var managementIp = nodeIP.AdapterSettings.FirstOrDefault(ad => ad.Role == NetworkAdapterRoleType.Management);
                        // The check is against false, so a null DHCP flag or missing IPv4 settings
                        // counts as not static and sends no notification.
                        if (managementIp?.IPv4Settings?.IsDhcpEnabled == false)
                        {
                            // An empty static address is not reported.
                            if (!String.IsNullOrEmpty(managementIp.IPv4Settings?.IpAddress))
                            {
                                // The notification is started but not awaited, so the response
                                // does not wait for vCenter.
                                _vCenterPluginService.NotifyApplianceChangesAsync(result.TaskId, new ApplianceChangesModel() { ManagementInterfaceChanged = true, ManagementInterface = managementIp.IPv4Settings?.IpAddress});
                            }
                        }
                    }
                }

            } catch {}

            // The Location header points at the async task resource, for example tasks/42.
            return Created("tasks/" + result.Id, result);
        }

        /// <summary>
        /// Checks provided network configuration.
        /// </summary>
        /// <response code="201">Async operation result with Task Id and status. </response>=
        /// <response code="401">Unauthorized. Missing token or unauthenticated request.</response>
        /// <response code="404">Not found. Specified resource could not be found</response>
        [Authorize]
        [HttpPost]
        [Route("ha/validateNetworkConfig")]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        public IActionResult ValidateHaNetworkConfig([FromBody]HaNetworksConfig networksConfig)
        {
            // Validation across the HA network runs as an async operation; clients follow the
            // returned task id.
            var result = _haNetworkService.ValidateHaNetworkConfig(networksConfig);
            return Created("tasks/" + result.Id, result);
        }

        /// <summary>
        /// Checks provided network configuration.
        /// </summary>
        /// <response code="200">Ok.</response>=
        /// <response code="401">Unauthorized. Missing token or unauthenticated request.</response>
        /// <response code="404">Not found. Specified resource could not be found</response>
        [Route("ha/validateLocalNetworkConfig")]
        [HttpPost]
        [Authorize]
        [ProducesResponseType(typeof(IEnumerable<NetworkValidationResult>), 200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        public IActionResult ValidateHaLocalNetworkConfig([FromBody] HaNetworksValidationConfig networksConfig)
        {
            // Local validation runs synchronously, and the results are returned directly with 200.
            var result = _haNetworkService.ValidateHaLocalNetwork(networksConfig);
            return Ok(result);
        }

        /// <summary>
        /// Tries to do required network configuration.
        /// </summary>
        [Route("ha/prepareLocalNetwork")]
        [HttpPost]
        [Authorize]
        [ProducesResponseType(typeof(NetworkValidationPreparingResult), 200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        public IActionResult PrepareHaLocalNetworkConfig([FromBody] HaNetworksConfig networksConfig)
        {
             // The result of preparing the local network is returned to the caller; it can feed
             // the rollback endpoint.
             var result = _haNetworkService.PrepareHaLocalNodeNetwork(networksConfig);
             return Ok(result);
        }

        /// <summary>
        /// Rolls back local network.
        /// </summary>
        [Route("ha/rollbackLocalNetwork")]
        [HttpPost]
        [Authorize]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        public IActionResult RollbackHaLocalNetworkConfig([FromBody] IEnumerable<Transaction> transactions)
        {
            // The transactions are passed as received; the call always returns 200 unless the
            // service throws.
            _haNetworkService.RollbackHaLocalNetwork(transactions);
            return Ok();
        }

        /// <summary>
        /// Get RDMA support status
        /// </summary>
        /// <response code="200">Information about RDMA support. Content-Type: application/vnd.vsa.network.v1+json</response>
        /// <response code="204">Node with the specified Id could not be found.</response>
        /// <response code="400">Bad request. Invalid nodeId parameter.</response>
        /// <response code="401">Unauthorized. Missing token or unauthenticated request.</response>
        /// <response code="403">Forbidden. Insufficient permissions.</response>
        /// <response code="500">Internal server error. Message contains additional details.</response>
        [HttpGet]
        [Route("adapters/checkRdmaSupport")]
        [Authorize]
        [ProducesResponseType(typeof(RdmaSupportInfo), 200)]
        [ProducesResponseType(typeof(string), 204)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [ProducesResponseType(typeof(string), 403)]
        [ProducesResponseType(typeof(string), 500)]
        public IActionResult CheckRdmaSupport([FromQuery] string nodeId = null) {
            // As with adapters, a null result means the node is unknown and produces a 404.
            var networkAdapter = _nodeNetworkService.GetRdmaSupport(nodeId);
            if (networkAdapter == null) {
                return NotFound();
            }

            // The RDMA info is wrapped in the same collection container form as the adapter list.
            var response = new CollectionContainer<RdmaSupportInfo>(networkAdapter,
                ResourceDescriptionProvider.GetResourceId<RdmaSupportInfo>());

            return Ok(response);
        }
    }
}
