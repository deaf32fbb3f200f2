using Microsoft.AspNetCore.Builder;
using LanroLia.Common.InterfaceProvider.Rest.Middleware;

namespace LanroLia.Common.InterfaceProvider.Rest.Extensions
{
    public static class MiddlewareExtensions
    {
        /// <summary>
        /// Turns unhandled exceptions of the later handlers into a JSON error response.
        /// </summary>
        public static IApplicationBuilder UseExceptionMiddleware(this IApplicationBuilder app)
        {
            return app.UseMiddleware<ExceptionMiddleware>();
        }

        /// <summary>
        /// Logs each request (at debug level).
        /// </summary>
        public static IApplicationBuilder UseRequestLogging(this IApplicationBuilder app)
        {
            return app.UseMiddleware<RequestLoggingMiddleware>();
        }
    }
}
