/*
 * Starts and resets the zero-day wizard through an injected provider under api/v1/wizard. Both
 * actions return 201 Created pointing at the task of the returned result. Any exception thrown by
 * the provider becomes a 405 response carrying the exception message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
  [ApiController]
  [ApiVersion("1.0")]
  [Produces("application/json")]
  [Route("api/v{version:apiVersion}/wizard")]
  public class WizardController : Controller
  {
    #region Fields
    private IZeroDayWizardProvider _zeroDayWizardProvider;
    #endregion

    #region Constructor
    public WizardController(IZeroDayWizardProvider zeroDayWizardProvider)
    {
      _zeroDayWizardProvider = zeroDayWizardProvider;
    }
    #endregion

    #region Post
    /// <summary>
    /// Runing wizard
    /// </summary>
    /// <param name="zeroDayWizardParams">Wizard parameters</param>
    /// <returns></returns>
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 401)]
    [ProducesResponseType(typeof(string), 404)]
    [Route("run")]
    [Authorize]
    [HttpPost]
    public IActionResult Run([FromBody] ZeroDayWizardParams zeroDayWizardParams)
    {
      // No model state or null check is made; the parameters, even if null, go straight to the
      // provider, and failures surface only as exceptions.
      try
      {
        var result = _zeroDayWizardProvider.Run(zeroDayWizardParams);
        return Created("tasks/" + result.Id, result);
      }
      catch (Exception ex)
      {
        // Every exception type maps to 405, so callers cannot tell failure causes apart by status
        // code, only by the message text.
        return StatusCode(405, ex.Message);
      }
    }
    #endregion

    #region Post
    [ProducesResponseType(typeof(AsyncOperationResult), 201)]
    [ProducesResponseType(typeof(string), 401)]
    [ProducesResponseType(typeof(string), 404)]
    [ProducesResponseType(typeof(string), 405)]
    [Route("reset")]
    [Authorize]
    [HttpPost]
    public IActionResult Reset()
    {
      try
      {
        // Reset takes no input; the provider decides what is reset and returns the task to follow.
        var result = _zeroDayWizardProvider.Reset();
        return Created("tasks/" + result.Id, result);
      }
      catch (Exception ex)
      {
        return StatusCode(405, ex.Message);
      }
    }
    #endregion
  }
}
