using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace LanroLia.Common.InterfaceProvider.Rest.Extensions
{
    /// <summary>
    /// The single-page-application fallback route that current ASP.NET Core no longer ships: any path whose last
    /// segment has no file extension goes to the given controller action.
    /// </summary>
    public static class SpaRouteExtensions
    {
        private const string ClientRouteTokenName = "clientRoute";

        public static void MapSpaFallbackRoute(this IRouteBuilder routeBuilder, string name, object defaults)
        {
            routeBuilder.MapRoute(name, $"{{*{ClientRouteTokenName}}}", defaults,
                new { clientRoute = new SpaRouteConstraint() });
        }

        private class SpaRouteConstraint : IRouteConstraint
        {
            public bool Match(HttpContext httpContext, IRouter route, string routeKey, RouteValueDictionary values, RouteDirection routeDirection)
            {
                var path = values[ClientRouteTokenName]?.ToString() ?? string.Empty;
                var lastSegment = path.Substring(path.LastIndexOf('/') + 1);
                return !lastSegment.Contains('.');
            }
        }
    }
}
