using System.Net;
using System.Net.Mime;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Plugins.VMware;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// Handle requests to environment
    /// </summary>
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("api/v{version:apiVersion}/config")]
    public class ConfigController : Controller
    {
        private readonly IVCenterPluginService _vCenterPluginService;

        /// <summary>
        /// Initialize Controller
        /// </summary>
        /// <param name="vCenterPluginService">VCenterPluginService</param>
        public ConfigController(IVCenterPluginService vCenterPluginService)
        {
            _vCenterPluginService = vCenterPluginService;
        }

        /// <summary>
        /// Add SSL certificate.
        /// </summary>
        /// <returns>Result of adding SSL certificate.</returns>
        /// <response code="200">Return result of adding.</response>
        /// <response code="401">The login credentials provided were invalid.</response>
        /// <response code="415">Unsupported Media Data.</response>
        /// <response code="500">Internal Server Error.</response>
        [ApiExplorerSettings(IgnoreApi = true)]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(415)]
        [ProducesResponseType(500)]
        [Authorize]
        [HttpPost]
        public IActionResult AddSsl(IFormFile uploadedFile)
        {
            // An invalid model state here is reported as 415 rather than 400, on the assumption
            // that a bad upload is the wrong media type.
            if (!ModelState.IsValid)
            {
                return new UnsupportedMediaTypeResult();
            }

            // This blocks the request thread on the asynchronous save by reading Result. A false
            // result becomes a bare 500 with no message.
            if (SslManager.SaveSSL(uploadedFile).Result)
            {
                return Ok(new { result = "success" });
            }
            
            return StatusCode(500);
        }

        /// <summary>
        /// Gets vCenter plugin integrational info.
        /// </summary>
        /// <returns>VCenter plugin integrational info.</returns>
        /// <response code="200">Returns vCenter plugin integrational info. If VCenter is not found or something happened during obtaining plugin info, then PluginInfo will be null and Error message will appear.</response>
        /// <response code="401">The login credentials provided were invalid.</response>
        [Route("integration/vcenter")]
        [ProducesResponseType(typeof(VCenterPluginIntegrationInfo), 200)]
        [ProducesResponseType(401)]
        [HttpGet]
        [Authorize]
        public IActionResult GetVCenterPluginInfo()
        {
            var pluginInfo = _vCenterPluginService.GetPluginInfo();

            // PluginInfo can be null when vCenter is not found, and in that case the error message
            // is returned unchanged with a 200.
            if (pluginInfo.PluginInfo != null)
            {
                // The FQDN replaces the IP only for these three statuses, and only when the FQDN
                // is preferred and is not empty. The VCenterIp field then carries a host name.
                if (pluginInfo.PluginInfo.Status == EVCenterPluginStatus.Installed
                    || pluginInfo.PluginInfo.Status == EVCenterPluginStatus.VCenterUnavailable
                    || pluginInfo.PluginInfo.Status == EVCenterPluginStatus.VCenterInvalidCreds)
                {
                    if (pluginInfo.PluginInfo.VCenterPreferFqdn && !string.IsNullOrEmpty(pluginInfo.PluginInfo.VCenterFQDN))
                    {
                        pluginInfo.PluginInfo.VCenterIp = pluginInfo.PluginInfo.VCenterFQDN;
                    }
                }
            }

            // After the Plugin info was received, the unauthorized state will be overwritten by the installed state.
            if (pluginInfo.PluginInfo != null && pluginInfo.PluginInfo.Status == EVCenterPluginStatus.VCenterInvalidCreds)
            {
                pluginInfo.PluginInfo.Status = EVCenterPluginStatus.Installed;
            }
            
            return Ok(pluginInfo);
        }

        /// <summary>
        /// Get vCenter credentials used by default for compute management.
        /// </summary>
        /// <returns>Returns default vCenter credentials.</returns>
        /// <response code="200">Default vCenter credentials.</response>
        /// <response code="404">vSphere connection not found.</response>
        /// <response code="500">Internal Server Error.</response>
        /// <response code="503">vCenter is not available.</response>
        [Route("integration/vcenter/user")]
        [ProducesResponseType(typeof(VCenterUser), 200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        [ProducesResponseType(503)]
        [HttpGet]
        [Authorize]
        public IActionResult GetDefaultVCenterUser()
        {
            VCenterUserResponse result = _vCenterPluginService.GetDefaultVCenterUser();

            // On a non-OK result only the status code is returned, so the body and error details
            // from the service are dropped.
            if (result.StatusCode == HttpStatusCode.OK)
            {
                return Ok(result);
            }
            
            return StatusCode((int)result.StatusCode);
        }

        /// <summary>
        /// Change default vCenter credentials.
        /// </summary>
        /// <param name="user">vCenter credentials (URL, Login, password)</param>
        /// <returns>Return result of tests connection with vCenter and adding credentials to the database.</returns>
        /// <response code="200">Connection to vCenter successfully.</response>
        /// <response code="400">Invalid login credentials provided.</response>
        /// <response code="401">The login credentials provided were invalid.</response>
        /// <response code="500">Internal Server Error.</response>
        [Route("integration/vcenter/user")]
        [ProducesResponseType(typeof(VCenterPluginResponse), 200)]
        [ProducesResponseType(typeof(VCenterPluginResponse), 400)]
        [ProducesResponseType(401)]
        [ProducesResponseType(500)]
        [HttpPut]
        [Authorize]
        public IActionResult ChangeDefaultVCenterUser([FromBody] VCenterUser user)
        {
            VCenterPluginResponse result = _vCenterPluginService.ChangeDefaultVCenterUser(user);

            // Any non-OK status from the service, a server failure included, is reported as 400
            // with the full response body.
            if (result.StatusCode == HttpStatusCode.OK)
            {
                return Ok(result);
            }
            
            return BadRequest(result);
        }
    }
}
