using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using NLog;
using Swashbuckle.AspNetCore.Annotations;
using LanroLia.Library.Utils;
using LanroLia.Utils;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Extensions;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Plugin;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers {
    /// <summary>
    /// Exposes virtual disk management under api/v{version}/virtualdisks. Long-running operations
    /// answer 201 Created with a relative "tasks/{id}" link that clients poll. Every action except
    /// the list requires an authorized caller.
    /// </summary>
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("api/v{version:apiVersion}/virtualdisks")]
    public class VirtualDisksController : Controller
    {
        private IVirtualVolumesProvider _virtualVolumesProvider;
        private IVCenterPluginService _vCenterPluginService;
        private IStorageNodesServiceProvider _storageNodesService;
        private IEnvironmentInfoServiceProvider _envService;
        private ISpdkService _spdkService;

        /// <summary>
        /// All collaborators come from dependency injection and are stored as they are given. Only
        /// _envService is read with null-conditional access; the others are used without null
        /// checks.
        /// </summary>
        public VirtualDisksController(IVirtualVolumesProvider virtualVolumesProvider, IVCenterPluginService vCenterPluginService, IStorageNodesServiceProvider storageNodesServiceProvider, IEnvironmentInfoServiceProvider envService, ISpdkService spdkService)
        {
            _virtualVolumesProvider = virtualVolumesProvider;
            _vCenterPluginService = vCenterPluginService;
            _storageNodesService = storageNodesServiceProvider;
            _envService = envService;
            _spdkService = spdkService;
        }

        /// <summary>
        /// List Virtual Disks
        /// </summary>
        /// <response code="200">Returns virtual disks list</response>
        /// <response code="401">Not Found: no such endpoint</response>
        [ProducesResponseType(typeof(CollectionContainer<VirtualVolume>), 200)]
        [ProducesResponseType(typeof(string), 401)]
        [Authorize]
        [SwaggerResponse(401, Description = "Not Found: no such endpoint", Type = typeof(string))]
        [Route("")]
        [HttpGet]
        public IActionResult GetVirtualDisks([FromQuery] string nodeId = null, [FromQuery] bool groupByLun = false)
        {
            // nodeId and groupByLun are passed through to the provider unchanged. An omitted
            // nodeId stays null.
            var volumes = _virtualVolumesProvider.GetVirtualVolumes(nodeId, groupByLun);
            // The resource id comes from the same nodeId as the listing, so a filtered list and
            // its resource id match.
            string resourceId = ResourceDescriptionProvider.GetResourceId<VirtualVolume>(nodeId);

            // The list is wrapped in a CollectionContainer, not returned as a bare array.
            var response = new CollectionContainer<VirtualVolume>(volumes, resourceId);
            return Ok(response);
        }

        /// <summary>
        /// Create Simple Virtual Disks
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>

        /// <response code="201">Returns the virtual disk create job object.</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("simple/create")]
        [HttpPost]
        [Authorize]
        public IActionResult CreateSimpleVirtualDisk([FromBody] VirtualVolumeCreateParams virtualVolumeCreateParams)
        {
            // An invalid model returns an empty 400 before any disk work starts, so nothing needs
            // undoing.
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }

            // The token is read before creation starts. It is needed later to find the plugin UI
            // session when a datastore is requested.
            string userToken = this.GetUserToken();

            // The first entry in Nodes is the target node. First() throws
            // InvalidOperationException if Nodes is empty, so at least one node must be sent.
            string requestedNodeId = virtualVolumeCreateParams.Nodes.First().NodeId;
            // The disk creation task starts here, whatever happens with the datastore afterwards.
            var result = _virtualVolumesProvider.CreateVirtualVolume(requestedNodeId, virtualVolumeCreateParams);

            // Without a datastore request, the response links to the disk creation task.
            if (!virtualVolumeCreateParams.CreateVmfsDatastore)
            {
                return Created($"tasks/{result.TaskId}", result);
            }

            // Null-conditional access means a missing environment service or environment gives
            // null. Null, like an empty id, lets the datastore step go ahead below.
            string activeNodeId = _envService?.Environment?.GetNodeId();


            // The datastore is only created when the request targets the node serving this call.
            // For another node, only the disk task is returned. When the local node id is unknown,
            // this check is skipped.
            if (!string.IsNullOrEmpty(activeNodeId) && activeNodeId != virtualVolumeCreateParams.Nodes.First().NodeId)
            {
                return Created($"tasks/{result.TaskId}", result);
            }

            // The datastore job gets the disk task id so it can follow the disk creation. When it
            // succeeds, the response links to the datastore task rather than the disk task.
            var creationResult = _vCenterPluginService.CreateVmfsDatastore(result.TaskId, new DatastoreCreateParams()
            {
                Id = virtualVolumeCreateParams.Nodes.First().VolumeId,
                IsMPIO = virtualVolumeCreateParams.MPIO,
                FStype = EVmfsType.VMFS6,
                SizeInBytes = virtualVolumeCreateParams.SizeBytes,
                Name = virtualVolumeCreateParams.Name,
                PluginSession = PluginUISessionsManager.Instance.GetPluginSession(userToken),
                Nodes = new DatastoreCreateNodeParams[]
                {
                    new DatastoreCreateNodeParams()
                    {
                        // The datastore uses the same first node and volume id as the disk created
                        // above.
                        NodeId = virtualVolumeCreateParams.Nodes.First().NodeId,
                        VolumeId = virtualVolumeCreateParams.Nodes.First().VolumeId
                    }
                }
            });

            // The client receives only the datastore task id here. Progress of the disk creation
            // has to be followed through that task.
            return Created($"tasks/{creationResult.TaskId}", creationResult);
        }

        /// <summary>
        /// Validate HA nodes
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="200">Returns the nodes validation result object</response>     
        [ProducesResponseType(typeof(ValidateNodesResult), 200)]
        [Route("ha/validateNodes")]
        [HttpPost]
        [Authorize]
        public IActionResult VirutalDiskValidateConfig([FromBody] HaValidateConfigParams validateConfigParams)
        {
            // Validation runs synchronously. It returns 200 with the result, not a task link.
            ValidateNodesResult res = _storageNodesService.ValidateNodes(validateConfigParams);
            return Ok(res);
        }

        /// <summary>
        /// Create Virtual Disks
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the virtual disk create job object.</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("ha/create")]
        [HttpPost]
        [Authorize]
        public IActionResult CreateHaVirtualDisk([FromBody] VirtualVolumeCreateParams virtualDiskCreateParams)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }

            string userToken = this.GetUserToken();
            // The HA disk creation task starts before the datastore step and is not rolled back if
            // that step fails.
            var result = _virtualVolumesProvider.CreateHaVirtualDisk(virtualDiskCreateParams);

            // Without a datastore request, the response links to the HA disk creation task.
            if (!virtualDiskCreateParams.CreateVmfsDatastore)
            {
                return Created($"tasks/{result.TaskId}", result);
            }


            // Any exception from datastore creation is caught with no handling. The response then
            // falls back to the disk task link, so the disk is still reported as created.
            try
            {
                // The datastore Id is the first node's volume id. First() throws on an empty Nodes
                // list, but inside the try that exception is absorbed, and the disk task link is
                // returned instead.
                var creationResult = _vCenterPluginService.CreateVmfsDatastore(result.TaskId, new DatastoreCreateParams()
                {
                    PluginSession = PluginUISessionsManager.Instance.GetPluginSession(userToken),

                    Name = virtualDiskCreateParams.Name,
                    Id = virtualDiskCreateParams.Nodes.First().VolumeId,
                    SizeInBytes = virtualDiskCreateParams.SizeBytes,
                    FStype = EVmfsType.VMFS6,
                    IsMPIO = virtualDiskCreateParams.MPIO,
                    Nodes = virtualDiskCreateParams.Nodes.Where(t => t.Type == EditStorageNodeType.Datastore).Select(r => new DatastoreCreateNodeParams()
                    {
                        NodeId = r.NodeId,
                        VolumeId = r.VolumeId
                    }).ToArray()
                }); ;

                return Created($"tasks/{creationResult.TaskId}", creationResult);
            }
            catch
            {

            }

            // Reached when no datastore result was returned. The link points to the HA disk
            // creation task.
            return Created($"tasks/{result.TaskId}", result);



        }

        /// <summary>
        /// Change iSCSI Communication Channels
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the virtual disk edit job object</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("ha/changeChannels")]
        [HttpPost]
        [Authorize]
        public IActionResult ChangeHaCommunicationChannels([FromBody] HaCommunicationChannelsConfig haCommunicationChannelsConfig)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }


            // Channel changes run as a task, so the response carries a link to it rather than the
            // final state.
            var result = _virtualVolumesProvider.ChangeHaCommunicationChannels(haCommunicationChannelsConfig);

            return Created($"tasks/{result.TaskId}", result);
        }

        /// <summary>
        /// Change NVMF Communication Channels
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the virtual disk edit job object</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("ha/changeNvmfPartnerChannels")]
        [HttpPost]
        [Authorize]
        public IActionResult ChangeNvmfHaCommunicationChannels([FromBody] PartnerHaCommunicationChannelsConfig partnerChannelsConfig)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }

            // NVMF partner channels use their own provider call, separate from the iSCSI channel
            // change above.
            var result = _virtualVolumesProvider.ChangePartnerHaCommunicationChannels(partnerChannelsConfig);

            return Created($"tasks/{result.TaskId}", result);
        }

        /// <summary>
        /// Register iSCSI HA Virtual Disk
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the task identifier for completion.</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("ha/registerCreationTask")]
        [HttpPost]
        [Authorize]
        public IActionResult RegisterIscsiHaCreationTask([FromBody] VirtualVolumeRegisterParams registerParams)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }

            // Registration gives back a result whose identifier is Id, not TaskId as in the
            // creation calls. The link is built from Id.
            var result = _virtualVolumesProvider.RegisterIscsiHaCreationTask(registerParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Complete iSCSI HA Virtual Disk
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the task identifier for completion.</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("ha/completeCreationTask")]
        [HttpPost]
        [Authorize]
        public IActionResult CompleteIscsiHaCreationTask([FromBody] VirtualVolumeCompletedParams comleteParams)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }

            // Completion pairs with the registration endpoint. The link again uses the Id of the
            // returned result.
            var result = _virtualVolumesProvider.CompleteIscsiHaCreationTask(comleteParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Create Standalone NVMF Disk
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the task identifier for completion.</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("swstandalonenvmf/create")]
        [HttpPost]
        [Authorize]
        public IActionResult CreateStandaloneNfmfVirtualDisk([FromBody] NvmfVirtualVolumeCreationParams creationParams)
        {
            // No ModelState check runs in this action. Parameters go straight to the provider.
            var result = _virtualVolumesProvider.CreateNvmfVirtualVolume(creationParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Create HA NVMF Disk
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the task identifier for completion.</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("swhanvmf/create")]
        [HttpPost]
        [Authorize]
        public IActionResult CreateHaNfmfVirtualDisk([FromBody] RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume.HaNvmfVirtualVolumeCreationParams creationParams)
        {
            // The HA NVMF parameters are named with their full type name to pick this namespace's
            // HaNvmfVirtualVolumeCreationParams.
            var result = _virtualVolumesProvider.CreateHaNvmfVirtualVolume(creationParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Create HA NVMF Disk Partner Device
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the task identifier for completion.</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("swhanvmf/createPartner")]
        [HttpPost]
        [Authorize]
        public IActionResult CreateHaNfmfPartnerDevice([FromBody] RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume.NvmfHaDeviceCreationParams creationParams)
        {
            // Partner device creation is started as its own task, separate from HA NVMF disk
            // creation.
            var result = _virtualVolumesProvider.CreateHaNvmfPartnerDevice(creationParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Prepare NVMF disks partner device for disk creation
        /// </summary>
        /// <remarks>
        /// Prepares NVMF disks partner device configuration settings.
        /// The method requires identification and updating of the grpc addresses and disks uids in there.
        /// </remarks>
        /// <response code="201">Returns the od the async task</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpPost]
        [Authorize]
        [Route("swhanvmf/prepareSpdkEnvironment")]
        public IActionResult PrepareSpdkSettings()
        {
            // Takes no body. Preparation is delegated to the SPDK service and tracked as a task.
            var result = _spdkService.PrepareSpdkEnvironment();
            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Remove HA NVMF Partner Device
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the task identifier for completion.</response>
        /// <response code="400">Bad Request: invalid input parameter</response>
        /// <response code="401">Unauthorized: insufficient grants</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [ProducesResponseType(typeof(string), 401)]
        [Route("swhanvmf/removePartner")]
        [HttpPost]
        [Authorize]
        public IActionResult RemoveHaNfmfPartnerDevice([FromBody] NvmfHaPartnerDeletionParams deletionParams)
        {
            // Partner removal is asynchronous. The partner device may still exist when this
            // response arrives.
            var result = _virtualVolumesProvider.RemoveHaNvmfPartnerDevice(deletionParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Edits iSCSI HA pair synchronization priority.
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns user job object.</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [Route("ha/syncPriority"), HttpPost, Authorize, Consumes("application/json")]
        public IActionResult EditHaSynchronizationPriority(
            [FromBody] [Required] EditHaSyncPriority editParams)
        {
            // The Required attribute marks the body as mandatory. Its contents go to the provider
            // as sent.
            var result = _virtualVolumesProvider.EditHaSynchronizationPriority(editParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Mark target HA disk as synchronized.
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns user job object.</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [Route("ha/markSynchronization"), HttpPost, Authorize, Consumes("application/json")]
        public IActionResult MarkAsSynchronization(
            [FromBody] [Required] HaSynchronizationParams syncParams)
        {
            // Uses the same HaSynchronizationParams as the synchronization endpoint below. This
            // action marks the target as synchronized, while the other starts synchronization.
            var result = _virtualVolumesProvider.MarkAsSynchronization(syncParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Initiates synchronization with the partner node.
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns user job object.</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [Route("ha/synchronization"), HttpPost, Authorize, Consumes("application/json")]
        public IActionResult HaSynchronization(
            [FromBody] [Required] HaSynchronizationParams syncParams)
        {
            // Starts synchronization with the partner as a task. The link lets clients follow it
            // to completion.
            var result = _virtualVolumesProvider.HaSynchronization(syncParams);

            return Created($"tasks/{result.Id}", result);
        }


        /// <summary>
        /// Edits disk maintenance mode.
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns user job object.</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [Route("ha/maintenanceMode"), HttpPost, Authorize, Consumes("application/json")]
        public IActionResult SwitchMaintenanceMode(
            [FromBody] [Required] EditMaintenanceModeParams editParams)
        {
            // Maintenance mode changes go through the provider as a task, like the other HA edits.
            var result = _virtualVolumesProvider.EditMaintenanceMode(editParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Add iSCSI HA partner device.
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns user job object.</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [HttpPost, Route("ha/addPartner"), Authorize, Consumes("application/json")]
        public IActionResult AddHaPartner(
            [FromBody] [Required] HaPartnerAddParams haPartnerAddParams)
        {
            // Adding a partner is asynchronous. The partner shows up only after the task
            // completes.
            var result = _virtualVolumesProvider.AddHaPartner(haPartnerAddParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Removes iSCSI HA partner device.
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns user job object.</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [HttpDelete, Route("ha/removePartner"), Authorize, Consumes("application/json")]
        public IActionResult RemoveHaPartner(
            [FromBody] [Required] HaPartnerDeleteParams haPartnerDeleteParams)
        {
            // This is an HTTP DELETE that takes a JSON body. Clients must send the body with the
            // DELETE request.
            var result = _virtualVolumesProvider.RemoveHaPartner(haPartnerDeleteParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Delete Virtual Volume
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns the job for delete virtual disk.</response>
        /// <response code="404">Virtual volume not found</response>
        /// <response code="500">Internal error</response>
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 404)]
        [ProducesResponseType(typeof(string), 500)]
        [Route("")]
        [HttpDelete]
        [Authorize]
        public IActionResult DeleteVirtualDisk([FromBody] VirtualVolumeDeleteParamsModel virtualVolumeDeleteParams)
        {
            // The node comes from the request body rather than the route, so the body must carry
            // NodeId.
            var result = _virtualVolumesProvider.DeleteVirtualVolume(virtualVolumeDeleteParams.NodeId, virtualVolumeDeleteParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Extend the virtual disk
        /// </summary>
        /// <response code="201">Returns the extend virtual disk job object</response>
        /// <response code="404">Virtual volume not found</response>
        /// <response code="500">Virtual volume error</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 404)]
        [ProducesResponseType(typeof(string), 500)]
        [Route("{diskId}")]
        [HttpPost]
        [Authorize]
        public IActionResult EditVitrulDisk(string diskId, [FromBody] VirtualVolumeEditParams virtualVolumeEditParams)
        {
            // A missing or unreadable body gives an empty 400 before the route id is copied into
            // it.
            if (virtualVolumeEditParams == null)
            {
                return BadRequest();
            }

            // The disk id from the route overwrites any DiskId sent in the body, so the URL
            // decides which disk is edited.
            virtualVolumeEditParams.DiskId = diskId;

            // The node is taken from the body. Only the disk id comes from the route.
            var result = _virtualVolumesProvider.EditVirtualVolume(virtualVolumeEditParams.NodeId, virtualVolumeEditParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Change host access rights aka LUN masking
        /// </summary>
        /// <response code="201">Returns task identifier for the execution.</response>
        /// <response code="400">Bad Request: invalid input parameter</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [ProducesResponseType(typeof(string), 400)]
        [Route("accessRights")]
        [HttpPost]
        [Authorize]
        public IActionResult ChangeAccessRights([FromBody] ChangeAccessRightsParamsModel changeAccessRightsParams)
        {
            // A missing body returns 400 before any access-rights change is attempted.
            if (changeAccessRightsParams == null)
            {
                return BadRequest();
            }

            // Access-rights changes run as a task, and the response carries its link.
            var result = _virtualVolumesProvider.ChangeAccessRights(changeAccessRightsParams);

            return Created($"tasks/{result.Id}", result);
        }

        /// <summary>
        /// Changes iSCSI HA pair synchronization strategy.
        /// </summary>
        /// <note>Use "/tasks/{taskId}" to obtain information about task.</note>
        /// 
        /// <response code="201">Returns user job object.</response> 
        [ProducesResponseType(typeof(AsyncOperationResult), 201)]
        [Route("ha/syncStrategy"), HttpPost, Authorize, Consumes("application/json")]
        public IActionResult ChangeSyncStrategy(
            [FromBody] [Required] ChangeSyncStrategyModel changeSyncStrategyModel)
        {
            // The strategy change is passed to the provider as received and tracked through the
            // returned task.
            var result = _virtualVolumesProvider.ChangeSyncStrategy(changeSyncStrategyModel);

            return Created($"tasks/{result.Id}", result);
        }
    }
}
