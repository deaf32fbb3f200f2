/*
 * Exposes storage volume operations under api/v1/volumes. Listing returns the provider's volumes
 * for an optional node, wrapped with a resource id. Create, edit, delete and user assignment
 * reject a missing body or invalid model with 400, and otherwise return 201 Created pointing at
 * "tasks/" plus the result id. The info action parses "nodeId;volumeId" query entries into a
 * request model and turns malformed entries into 400 responses.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;
using Swashbuckle.AspNetCore.Annotations;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
  [ApiController]
  [ApiVersion("1.0")]
  [Produces("application/json")]
  [Route("api/v{version:apiVersion}/volumes")]
  public class VolumesController : Controller
  {
    #region Fields

    private IStorageVolumesProvider _storageVolumesProvider;

    #endregion

    #region Constructors

    public VolumesController(IStorageVolumesProvider storageVolumesProvider)
    {
      _storageVolumesProvider = storageVolumesProvider;
    }

    #endregion

    #region GET

    /// <summary>
    /// Storage volumes on server
    /// </summary>
    /// <returns></returns>
    [Route("")]
    [LocalhostWithoutAuthorize]
    [ProducesResponseType(typeof(CollectionContainer<StorageVolume>), 200)]
    [ProducesResponseType(typeof(string), 401)]
    [SwaggerResponse(401, "Not Found: no such endpoint", typeof(string))]
    [HttpGet]
    public IActionResult GetVolumes([FromQuery] string nodeId = null)
    {
      // A null nodeId is passed through unchanged to the provider and to the resource id lookup.
      var volumes = _storageVolumesProvider.GetStorageVolumes(nodeId);

      var resourceId = ResourceDescriptionProvider.GetResourceId<StorageVolume>(nodeId);
      var containter = new CollectionContainer<StorageVolume>(volumes, resourceId);

      return Ok(containter);
    }

    #endregion

    #region Post

    [Route("")]
    [Authorize]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 401)]
    [HttpPost]
    public IActionResult CreateVolumes([FromBody] CreateVolumesParams createVolumesParams)
    {
      // A body that is absent or could not be parsed binds as null; this is the only check made
      // here before delegation.
      if (createVolumesParams == null)
      {
        return BadRequest();
      }

      var result = _storageVolumesProvider.CreateVolumes(createVolumesParams);

      return Created("tasks/" + result.Id, result);
    }

    #endregion

    #region Put

    [Route("")]
    [Authorize]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 401)]
    [HttpPut]
    public IActionResult EditVolume([FromBody] EditVolumeParams editVolumeParams)
    {
      if (editVolumeParams == null)
      {
        return BadRequest();
      }

      // The node id is passed as a separate argument and also stays inside the parameter object.
      var result = _storageVolumesProvider.EditVolume(editVolumeParams.NodeId, editVolumeParams);

      return Created("tasks/" + result.Id, result);
    }

    #endregion

    #region Delete

    [Route("")]
    [Authorize]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 401)]
    [HttpDelete]
    public IActionResult DeleteVolumes([FromBody] DeleteVolumeParams deleteVolumeParams)
    {
      if (deleteVolumeParams == null)
      {
        return BadRequest();
      }

      var result = _storageVolumesProvider.DeleteVolume(deleteVolumeParams);

      return Created("tasks/" + result.Id, result);
    }

    #endregion

    #region GetVolumeInfo

    [Route("info")]
    [Authorize]
    [ProducesResponseType(typeof(VolumesInfoModel), 200)]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 401)]
    [HttpGet]
    public IActionResult GetVolumeInfo([Required][FromQuery(Name = "volume")] string[] volumeInfo)
    {
      // An empty list of volume entries is rejected up front; a null array falls through to the
      // try block, where Select throws ArgumentNullException, which derives from ArgumentException
      // and so also ends as a 400.
      if (volumeInfo is not null && volumeInfo.Length == 0)
      {
        return BadRequest();
      }

      VolumesInfoModel result;

      try
      {
        // ToList forces the lazy Select inside the try, so a malformed entry throws here and is
        // caught below; any ArgumentException raised by the provider is caught the same way.
        result = _storageVolumesProvider.GetVolumesInfo(new GetVolumesInfoModel()
        {
          Volumes = volumeInfo.Select(x =>
         {
           // Example: "node1;vol7" gives NodeId node1 and VolumeId vol7; "a;b;c" keeps a and b and
           // ignores the rest; "vol7" alone has one part and is rejected.
           var splittedInfo = x.Split(';');
           if (splittedInfo.Length < 2)
           {
             throw new ArgumentException("Volume entry must have the form nodeId;volumeId.");
           }

           var nodeId = splittedInfo[0];
           var volumeId = splittedInfo[1];

           return new GetVolumeInfoParamModel()
           {
             NodeId = nodeId,
             VolumeId = volumeId
           };
         }).ToList()
        });

      }
      catch (ArgumentException ex)
      {
        // The exception message becomes the 400 body, telling the client which entry format was
        // expected.
        return BadRequest(ex.Message);
      }

      return Ok(result);
    }

    #endregion

    #region AssignUserToVolume

    [Route("assignUser")]
    [Authorize]
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    [HttpPut]
    public IActionResult AssignUserToVolume([FromBody] AssignUserToVolumeParams assignUserToVolumeParams)
    {
      if (!ModelState.IsValid)
      {
        // Flattens the validation errors of every bound field into one list of messages returned
        // as the 400 body.
        return BadRequest(ModelState.Values.SelectMany(x => x.Errors.Select(a => a.ErrorMessage)));
      }

      var result = _storageVolumesProvider.AssignUserToVolume(assignUserToVolumeParams.NodeId, assignUserToVolumeParams);

      return Created("tasks/" + result.Id, result);
    }

    #endregion
  }
}
