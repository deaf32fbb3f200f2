/*
 * Gives the application builder a one-call way to register BodySizeLimiterMiddleware in the
 * request pipeline. The limits and their handling live in that middleware.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Middleware;
using NLog;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Extensions;

public static class RequestBodySizeLimitMiddleareExtensions
{
    public static IApplicationBuilder UseRequestBodySizeLimitMiddleware(this IApplicationBuilder builder)
    {
        return builder.UseMiddleware<BodySizeLimiterMiddleware>();
    }
}
