using Microsoft.AspNetCore.Mvc;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Environment;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// Handle requests to environment
    /// </summary>
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("api/v{version:apiVersion}")]
    public class EnvironmentController : Controller
    {
        private readonly IEnvironmentInfoServiceProvider _environmentInfoService;

        /// <summary>
        /// Initialize Controller
        /// </summary>
        /// <param name="environmentInfoService">EnvironmentInfoService.</param>
        public EnvironmentController(IEnvironmentInfoServiceProvider environmentInfoService)
        {
            _environmentInfoService = environmentInfoService;
        }

        /// <summary>
        /// Return information about environment.
        /// </summary>
        /// <returns>Return information about storage environment.</returns>
        /// <response code="200">Returns information about storage environment.</response>
        [ProducesResponseType(typeof(EnvironmentInfo), 200)]
        [ProducesResponseType(404)]
        [HttpGet]
        public IActionResult GetEnvironmentInfo()
        {
            // The request scheme is passed on so the environment info can reflect whether the
            // caller came in over HTTPS.
            var environmentInfo = _environmentInfoService.GetEnvironmentInfo(Request.IsHttps);
            return Ok(environmentInfo);
        }

        /// <summary>
        /// Ping system
        /// </summary>
        /// <returns>Returns an empty successful response.</returns>
        /// <response code="200">Platform is alive.</response>
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(404)]
        [HttpGet]
        [Route("ping")]
        public IActionResult Ping()
        {
            // An empty 200 is the whole contract; nothing about the platform's state is checked.
            return Ok();
        }

    }
}
