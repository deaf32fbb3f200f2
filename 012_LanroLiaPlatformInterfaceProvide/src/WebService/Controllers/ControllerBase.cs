/*
 * Lets derived controllers bundle the caller's remote IP address and User-Agent header from the
 * current request into a RequestContext.
 */
using Microsoft.AspNetCore.Mvc;
using System.Net;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    public abstract class ControllerBase : Controller
    {
        /// <summary>
        /// Returns request context for request.
        /// </summary>
        protected RequestContext GetRequestContext()
        {
            IPAddress remoteIp = this.Request.HttpContext.Connection.RemoteIpAddress;
            // A request without a User-Agent header gives an empty string here, not null.
            string userAgent = this.Request.Headers["User-Agent"].ToString();
            var context = new RequestContext(remoteIp, userAgent);

            return context;
        }
    }
}
