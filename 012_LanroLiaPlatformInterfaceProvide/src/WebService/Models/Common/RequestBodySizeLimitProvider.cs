/*
 * Builds a list of request body size limits for controller actions that carry
 * RequestBodySizeLimitAttribute, once, at construction. It scans the executing assembly for
 * Controller subclasses and takes their public instance methods that have the attribute. Each
 * method is then matched to an attribute-routed action descriptor to get its route template and
 * HTTP method.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common
{
    /// <summary>
    /// Обработчик ограничений на размер тела запроса для explicit-ручек
    /// </summary>
    public class RequestBodySizeLimitProvider
    {
        /// <summary>
        /// Ограничения на размер тела запроса для explicit-ручек
        /// </summary>
        public IReadOnlyList<BodySizeLimit> BodySizeLimits { get; private set; }

        /// <summary>
        /// Конструктор с DI
        /// </summary>
        public RequestBodySizeLimitProvider(
            IActionDescriptorCollectionProvider actionDescriptorCollectionProvider, // Для swagger
            IActionDescriptorCollectionProvider webServerActionDescriptorCollectionProvider) // Для web-server
        {
            // The list is built once here, so later changes to the descriptor collection are not
            // reflected.
            BodySizeLimits = GetLimitedRoutes(actionDescriptorCollectionProvider);
        }
        
        private List<BodySizeLimit> GetLimitedRoutes(IActionDescriptorCollectionProvider actionDescriptorCollectionProvider)
        {
            // Only classes deriving from Controller are scanned, so a controller deriving only
            // from ControllerBase is skipped.
            var controllers = Assembly.GetExecutingAssembly().GetTypes()
                    .Where(type => type.IsClass && type.IsSubclassOf(typeof(Controller)));
            
            var methodsWithAttribute = controllers
                .SelectMany(p=> p.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod))
                .Select(method=> new
                {
                    requestBodySizeLimit =  method.GetCustomAttribute<RequestBodySizeLimitAttribute>(),
                    method
                })
                .Where(p => p.requestBodySizeLimit != null);

            return methodsWithAttribute
                .Select(p =>
                {
                    // A descriptor matches when its MethodInfo equals the method and it has
                    // attribute routing. With no match the descriptor is null.
                    var actionDescriptor = actionDescriptorCollectionProvider.ActionDescriptors.Items
                        .Select(ad => ad as ControllerActionDescriptor)
                        .Where(ad => ad != null)
                        .FirstOrDefault(ad => ad.MethodInfo.Equals(p.method) && ad.AttributeRouteInfo != null);
                    // Only the first HttpMethodActionConstraint and its first method are kept, so
                    // an action allowing POST and PUT records one of them. Example: template
                    // api/files/upload gives /api/files/upload. With no descriptor, RouteTemplate
                    // is just "/" and HttpMethod is null, but the limit is still set.
                    return new BodySizeLimit
                    {
                        RouteTemplate = $"/{actionDescriptor?.AttributeRouteInfo.Template}",
                        HttpMethod = actionDescriptor?.ActionConstraints?
                            .Select(constraint => constraint as HttpMethodActionConstraint)
                            .FirstOrDefault(constraint => constraint != null)?
                            .HttpMethods?.FirstOrDefault(),
                        BodySizeLimitBytes = p.requestBodySizeLimit?.MaxBodySizeBytes
                    };
                })
                .ToList();
        }
    }

    /// <summary>
    /// Ограничение на тело запроса
    /// </summary>
    public class BodySizeLimit
    {
        /// <summary>
        /// Шаблон роута
        /// </summary>
        public string RouteTemplate { get; set; }
        
        /// <summary>
        /// HTTP-метод
        /// </summary>
        public string HttpMethod { get; set; }
        
        /// <summary>
        /// Ограничение на размер тела запроса
        /// </summary>
        public long? BodySizeLimitBytes { get; set; }
    }
}
