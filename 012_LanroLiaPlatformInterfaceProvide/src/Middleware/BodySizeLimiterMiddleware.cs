/*
 * Per-request middleware that sets the allowed request body size for routes listed by the injected
 * limit provider, then passes the request on. Errors from later middleware are logged and rethrown
 * unchanged.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Features;

using LanroLia.Common.Log;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Middleware
{
    public class BodySizeLimiterMiddleware
    {
        private readonly RequestDelegate _next;
        NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public BodySizeLimiterMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task InvokeAsync(HttpContext context, RequestBodySizeLimitProvider bodySizeLimitProvider)
        {
            try
            {
                // The first limit wins whose route is a segment prefix of the path and whose
                // method matches ignoring case, so list order matters. For example, a POST limit
                // on /api/files matches /api/files/upload but not /api/filesx.
                BodySizeLimit bodySizeLimit = bodySizeLimitProvider.BodySizeLimits.FirstOrDefault(p =>
                                                   context.Request.Path.StartsWithSegments(p.RouteTemplate) &&
                                                   context.Request.Method.Equals(p.HttpMethod,
                                                       StringComparison.InvariantCultureIgnoreCase));
                // Set before the next middleware runs, since the limit can't change once body
                // reading starts. With no match, the server default stays.
                if (bodySizeLimit != null)
                    context.Features.Get<IHttpMaxRequestBodySizeFeature>().MaxRequestBodySize =
                        bodySizeLimit.BodySizeLimitBytes;

                await _next.Invoke(context);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message??"");
                _logger.Debug(ex.StackTrace);
                throw;
            }
            
            
        }
    }
}
