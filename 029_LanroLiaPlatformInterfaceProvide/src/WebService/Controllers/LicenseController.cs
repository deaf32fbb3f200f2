/*
 * Exposes the license endpoints under api/v1/license and forwards each request to the
 * ILicenseManagerAdapter that dependency injection supplies from the services WebServiceStarter
 * registered. Reading, applying and removing a license each map to one adapter call, and the
 * result decides the HTTP status.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using LanroLia.Common.Data.Model;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Utils.JsonConverters;
using LanroLia.Platform.InterfaceProvider.LicenseManager.Adapters;
using LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models;
using LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Attrributes;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Controllers
{
    [Produces("application/json")]
    [Route("api/v1/license")]
    public class LicenseController : Controller
    {
        private ILicenseManagerAdapter _pluginAdapter;

        public LicenseController(ILicenseManagerAdapter adapter)
        {
            _pluginAdapter = adapter;
        }

        [ProducesResponseType(typeof(LicenseInfoModel), 200)]
        [ProducesResponseType(typeof(string), 204)]
        [ProducesResponseType(typeof(string), 401)]
        [HttpGet]
        public IActionResult GetLicenseInfo()
        {
            var licenseInfo = _pluginAdapter.GetLicenseInfo();
            // No license data from the adapter becomes 204 with no body instead of a 200 carrying
            // null.
            if (licenseInfo == null)
                return NoContent();
            return Ok(licenseInfo);
        }


        [HttpPut]
        [Route("apply")]
        [ProducesResponseType(typeof(ActivateLicenseOperationResultModel), 200)]
        [ProducesResponseType(typeof(OperationResult), 400)]
        [ProducesResponseType(typeof(string), 401)]
        public IActionResult UploadLicense([FromBody] LicenseApplyModel applyModel)
        {
            // The body is JSON such as {"license": "..."}; whatever the adapter returns is sent
            // with 200, and nothing here inspects it.
            var activationInfo = _pluginAdapter.ActivateLicense(applyModel);
            return Ok(activationInfo);
        }

        [HttpPost]
        [DisableFormValueModelBinding]
        [Route("remove")]
        [ProducesResponseType(201)]
        [ProducesResponseType(typeof(RemoveLicenseOperationResultModel), 400)]
        [ProducesResponseType(typeof(string), 401)]
        public IActionResult DeleteLicense()
        {
            var deleteLicenseOperationResultModel = _pluginAdapter.DeleteLicense();
            // Success yields 201 with no body; failure yields 400 carrying the result model so the
            // client sees its message.
            if (deleteLicenseOperationResultModel.Success)
            {
                return StatusCode(201);
            }
            else
            {
                return BadRequest(deleteLicenseOperationResultModel);
            }
        }
    }
}
