/*
 * Exposes virtual tape library operations over HTTP under api/v1/vtl. The GET action asks the
 * injected provider for devices, optionally filtered by node, and wraps them with a resource id in
 * a collection container. Every write action follows the same path. It checks model state, then
 * builds a parameter object from the route value and the body, either directly, with an object
 * initializer, or through the shared mapper. It passes that object to the provider and answers 201
 * Created with a location of "tasks/" plus the returned task id, so clients follow the
 * long-running operation through the task resource.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;
using Swashbuckle.AspNetCore.Annotations;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
  [ApiController]
  [ApiVersion("1.0")]
  [Produces("application/json")]
  [Route("api/v{version:apiVersion}/vtl")]
  public class VTLController : Controller
  {
    #region Fields

    /// <summary>
    /// Provider that performs every device operation; it is supplied by dependency injection and is
    /// not replaced after construction.
    /// </summary>
    private IVTLDevicesProvider _vtlDevicesProvider;
    /// <summary>
    /// Static, so one reference is shared by all controller instances; it is read from the provider
    /// class's field once, when this type is initialized, and later changes to that field are not
    /// seen here.
    /// </summary>
    protected static IModelsMapper Mapper = VSAManagmentRestProvider._componentsModelMapper;

    #endregion

    #region Constructors

    public VTLController(IVTLDevicesProvider vtlDevicesProvider)
    {
      _vtlDevicesProvider = vtlDevicesProvider;
    }

    #endregion

    #region Methods

    #region GET

    /// <summary>
    /// List of all created VTL
    /// </summary>
    /// <param name="nodeId"></param>
    /// <returns></returns>
    [Route("")]
    [Authorize]
    [SwaggerResponse(401, "Not Found: no such endpoint", typeof(string))]
    [ProducesResponseType(typeof(CollectionContainer<VTLDeviceModel>), 200)]
    [ProducesResponseType(typeof(string), 401)]
    [HttpGet]
    public IActionResult GetVTLDevices([FromQuery] string nodeId = null)
    {
      // nodeId is null when the query string omits it; the same value goes both to the provider
      // and to the resource id lookup, so the list and its id describe the same scope.
      var vtls = _vtlDevicesProvider.GetVTLDevices(nodeId);
      var resourceId = ResourceDescriptionProvider.GetResourceId<VTLDeviceModel>(nodeId);
      var container = new CollectionContainer<VTLDeviceModel>(vtls, resourceId);

      return Ok(container);
    }

    #endregion

    #region POST

    /// <summary>
    /// Create virtual tape device
    /// </summary>
    /// <param name="createVTLDeviceParams">Create VTL device params</param>
    /// <returns></returns>
    [Authorize]
    [Route("")]
    [HttpPost]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 401)]
    public IActionResult CreateVTLDevice(CreateVTLDeviceParams createVTLDeviceParams)
    {
      // Returns an empty 400 with no error details when binding or validation of the parameters
      // failed.
      if (!ModelState.IsValid)
      {
        return BadRequest();
      }

      var task = _vtlDevicesProvider.CreateVTLDevice(createVTLDeviceParams);

      // The location is relative: for a task id of 42 the header reads tasks/42, and the body
      // carries the full async operation result.
      return Created("tasks/" + task.TaskId, task);
    }

    /// <summary>
    /// Add tape to device
    /// </summary>
    /// <param name="vtlId"></param>
    /// <param name="addVTLTapeParams"></param>
    /// <returns></returns>
    [Authorize]
    [Route("{vtlId}/tapes")]
    [HttpPost]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 401)]
    public IActionResult AddVtlTape(string vtlId, [FromBody] AddVTLTapeParams addVTLTapeParams)
    {
      if (!ModelState.IsValid)
      {
        return BadRequest();
      }

      // vtlId comes from the route segment and the tape settings from the JSON body.
      var task = _vtlDevicesProvider.AddVtlTape(vtlId, addVTLTapeParams);

      return Created("tasks/" + task.TaskId, task);
    }

    #endregion

    #region DELETE

    /// <summary>
    /// Delete virtual tape device
    /// </summary>
    /// <param name="vtlId"></param>
    /// <param name="deleteVTLDeviceParams"></param>
    /// <returns></returns>
    [Authorize]
    [Route("{vtlId}")]
    [HttpDelete]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 401)]
    [ProducesResponseType(typeof(string), 400)]
    public IActionResult DeleteVTLDevice(string vtlId, [FromBody] DeleteVTLDeviceParams deleteVTLDeviceParams)
    {
      if (!ModelState.IsValid)
      {
        return BadRequest();
      }

      var task = _vtlDevicesProvider.DeleteVTLDevice(vtlId, deleteVTLDeviceParams);

      return Created("tasks/" + task.TaskId, task);
    }

    /// <summary>
    /// Delete virtual tapes by barcode
    /// </summary>
    /// <param name="vtlId"></param>
    /// <param name="deleteVtlTapeInfo"></param>
    /// <returns></returns>
    [Authorize]
    [Route("{vtlId}/tapes")]
    [HttpDelete]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 401)]
    [ProducesResponseType(typeof(string), 400)]
    public IActionResult DeleteVtlTapes(string vtlId, [FromBody] DeleteVtlTapeInfo deleteVtlTapeInfo)
    {
      if (!ModelState.IsValid)
      {
        return BadRequest();
      }

      // Merges body and route: NodeId and Barcodes are copied from the body while VtlId is taken
      // from the route, so the URL always decides which device is targeted.
      var param = new DeleteVtlTapesParams
      {
        NodeId = deleteVtlTapeInfo.NodeId,
        Barcodes = deleteVtlTapeInfo.Barcodes,
        VtlId = vtlId
      };

      var task = _vtlDevicesProvider.DeleteVtlTapes(param);

      return Created("tasks/" + task.TaskId, task);
    }

    #endregion

    #region PUT
    /// <summary>
    /// Move tape
    /// </summary>
    /// <param name="vtlId"></param>
    /// <param name="moveVTLTapeInfo"></param>
    /// <returns></returns>
    [Authorize]
    [Route("{vtlId}/tape/move")]
    [HttpPut]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 401)]
    [ProducesResponseType(typeof(string), 400)]
    public IActionResult MoveTapes(string vtlId, [FromBody] MoveVTLTapeInfo moveVTLTapeInfo)
    {
      if (!ModelState.IsValid)
      {
        return BadRequest();
      }

      // The mapper builds the provider parameters from the body model; VtlId is assigned
      // afterwards, so the route value overrides whatever the mapping produced.
      var param = Mapper.Map<MoveVTLTapeParams>(moveVTLTapeInfo);
      param.VtlId = vtlId;

      var task = _vtlDevicesProvider.MoveTapes(param);

      return Created("tasks/" + task.TaskId, task);
    }

    /// <summary>
    /// Write protect of tape
    /// </summary>
    /// <param name="vtlId"></param>
    /// <param name="writeProtectTapeModel"></param>
    /// <returns></returns>
    [Authorize]
    [Route("{vtlId}/tape/writeProtect")]
    [HttpPut]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 401)]
    [ProducesResponseType(typeof(string), 400)]
    public IActionResult WriteProtectOfTapes(string vtlId, [FromBody] WriteProtectTapeInfo writeProtectTapeModel)
    {
      if (!ModelState.IsValid)
      {
        return BadRequest();
      }

      // Same pattern as moving tapes: map the body, then force the device id from the route.
      var param = Mapper.Map<WriteProtectTapeParams>(writeProtectTapeModel);
      param.VtlId = vtlId;

      var task = _vtlDevicesProvider.WriteProtectOfTapes(param);

      return Created("tasks/" + task.TaskId, task);
    }

    #endregion

    #endregion
  }
}
