using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Threading.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// Storage pools controll class
    /// </summary>
    [ApiController]
    [ApiVersion("1.0")]
    [Route("api/v{version:apiVersion}/pools")]
    [Produces("application/json")]
    [Authorize]
    public class PoolsController : ControllerBase
    {
        /// <summary>
        /// Provides interface to work with storage pools
        /// </summary>
        private IStoragePoolsProvider _storagePoolsProvider;

        public PoolsController(IStoragePoolsProvider storagePoolsProvider)
            : base()
        {
            _storagePoolsProvider = storagePoolsProvider;
        }

        /// <summary>
        /// Gets storage pools of the node
        /// </summary>
        /// <param name="nodeId">Node identifier form which should be requested storage pools</param>
        /// <returns>Collection of storage pools of the node</returns>
        [HttpGet]
        [Route("")]
        [LocalhostWithoutAuthorize]
        [ProducesResponseType(typeof(CollectionContainer<StoragePool>), 200)]
        [ProducesResponseType(typeof(string), 401), SwaggerResponse(401, Description = "Not Found: no such endpoint", Type = typeof(string))]
        public IActionResult GetPools([FromQuery] string nodeId)
        {
            // No null or empty check on nodeId here; whatever arrives in the query string is
            // passed straight to the provider and to the resource id.
            var pools = _storagePoolsProvider.GetStoragePools(nodeId);
            string resourceId = ResourceDescriptionProvider.GetResourceId<StoragePool>(nodeId);
            var result = new CollectionContainer<StoragePool>(pools, resourceId);
            return Ok(result);
        }

        /// <summary>
        /// Performs deletion of the storage pool if parameters are set correctly
        /// </summary>
        /// <param name="deletePoolParams">Parameters for deleting storage pool</param>
        /// <returns>Task handler</returns>
        [HttpDelete]
        [Route("")]
        [Authorize]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        public IActionResult DeletePool([FromBody] DeletePoolParams deletePoolParams)
        {
            // The delete runs as a background task, so the response is 201 with a location of
            // tasks/{id} pointing at the task handler, not at a pool; callers must poll the task
            // to learn whether the pool was removed.
            AsyncOperationResult result = _storagePoolsProvider.DeletePool(deletePoolParams);
            // The location is relative, with no leading slash, so clients resolve it against the
            // request path rather than the site root.
            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Performs creation of the storage pool if parameters are set correctly
        /// </summary>
        /// <param name="creationPoolsParams">Parameters for creating storage pools</param>
        /// <returns>Task handler</returns>
        [HttpPost]
        [Route("")]
        [Authorize]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        public IActionResult CreatePools([FromBody] CreationPoolsParamsModel creationPoolsParams)
        {
            // Several pools can be requested at once, yet one task handler comes back for the
            // whole batch.
            AsyncOperationResult result = _storagePoolsProvider.CreatePools(creationPoolsParams);
            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Performs edition of the storage pool if parameters are set correctly
        /// </summary>
        /// <param name="editingPoolParams">Parameters for editing storage pool</param>
        /// <returns>Task handler</returns>
        [HttpPut]
        [Route("")]
        [Authorize]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        public IActionResult EditPool([FromBody] EditingPoolParams editingPoolParams)
        {
            // Same contract as create and delete: the edit is queued and 201 only means the task
            // was accepted.
            AsyncOperationResult result = _storagePoolsProvider.EditPool(editingPoolParams);
            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Performs rebuilding of the storage pool
        /// </summary>
        /// <param name="rebuildPoolParams">Parameters for rebuilding storage pool</param>
        /// <returns>Task handler</returns>
        [HttpPut]
        [Route("rebuild")]
        [Authorize]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        public IActionResult RebuildPool([FromBody] RebuildPoolParams rebuildPoolParams)
        {
            // Rebuild has its own route segment because the plain PUT on this route is already
            // taken by EditPool.
            AsyncOperationResult result = _storagePoolsProvider.RebuildPool(rebuildPoolParams);
            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Although this only reads data, it is a POST so that the disk list can travel in the
        /// body; it carries no method-level Authorize and relies on the class-level attribute.
        /// </summary>
        [HttpPost]
        [Route("profiles")]
        [ProducesResponseType(typeof(AvailabilityProfilesInfo), 200)]
        [ProducesResponseType(typeof(string), 401), SwaggerResponse(401, Type = typeof(string))]
        public IActionResult GetPoolsProfiles([FromBody] PhysicalDiskIdentity[] disks)
        {
            // The disks array is passed as bound, with no check here for null or an empty array.
            var profiles = _storagePoolsProvider.GetPoolsProfiles(disks);
            return Ok(profiles);
        }


        /// <summary>
        /// POST for the same reason as profiles: the node and pool identifiers are sent as a JSON
        /// body.
        /// </summary>
        [HttpPost]
        [Route("availableConfigurations")]
        [Authorize]
        [ProducesResponseType(typeof(PoolProfile), 200)]
        [ProducesResponseType(typeof(string), 401), SwaggerResponse(401, Type = typeof(string))]
        public IActionResult GetPoolProfileBasedAvailableConfigurations([FromBody] PoolIdentity poolIdentity)
        {
            // poolIdentity is dereferenced directly, so a missing body fails here before the
            // provider is called.
            var profiles = _storagePoolsProvider.GetPoolProfileBasedAvailableConfigurations(poolIdentity.NodeId, poolIdentity.PoolId);
            return Ok(profiles);
        }
    }
}
