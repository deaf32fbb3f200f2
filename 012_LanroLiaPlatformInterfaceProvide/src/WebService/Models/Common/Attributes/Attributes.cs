/*
 * Three attributes for MVC actions. One carries a byte limit for the request body. One is a
 * resource filter that removes the form value providers before model binding. One is an action
 * filter that lets an unauthenticated request through only when it comes from a loopback address.
 * A request forwarded by a local proxy counts as local only if its X-Real-IP header also names a
 * loopback address.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using NLog;
using System;
using System.Linq;
using System.Net;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes
{
    /// <summary>
    /// Атрибут установки ограничения на максимальный размер тела запроса
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RequestBodySizeLimitAttribute : Attribute
    {
        public readonly long MaxBodySizeBytes;

        /// <summary>
        /// The limit arrives as an int and is widened to long, so it cannot exceed int.MaxValue
        /// bytes.
        /// </summary>
        public RequestBodySizeLimitAttribute(int maxBodySizeBytes)
        {
            MaxBodySizeBytes = maxBodySizeBytes;
        }
    }

    /// <summary>
    /// Отключение автоматического связывания параметров из формы
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class DisableFormValueModelBindingAttribute : Attribute, IResourceFilter
    {
        /// <inheritdoc />
        public void OnResourceExecuting(ResourceExecutingContext context)
        {
            // With both form providers removed, model binding no longer reads form fields from the
            // request.
            var factory = context.ValueProviderFactories
                .OfType<FormValueProviderFactory>()
                .FirstOrDefault();
            if (factory != null)
            {
                context.ValueProviderFactories.Remove(factory);
            }

            var jqueryFactory = context.ValueProviderFactories
                .OfType<JQueryFormValueProviderFactory>()
                .FirstOrDefault();
            if (jqueryFactory != null)
            {
                context.ValueProviderFactories.Remove(jqueryFactory);
            }
        }

        /// <inheritdoc />
        public void OnResourceExecuted(ResourceExecutedContext context)
        {
        }
    }

    /// <summary>
    /// Атрибут, разрешающий выполнение действия без авторизации для запросов с локального адреса
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class LocalhostWithoutAuthorizeAttribute : ActionFilterAttribute
    {
        private const string XRealIPHeader = "X-Real-IP";
        private static ILogger _logger = LogManager.GetCurrentClassLogger();
        
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            bool isLocalHost = IsLocalHost(context.HttpContext);
            // A local request runs even without an authenticated user. Any other unauthenticated
            // request is short-circuited with 401 and the action is not run.
            if (!isLocalHost && (!context.HttpContext.User.Identity.IsAuthenticated))
            {
                context.Result = new UnauthorizedResult();
            }
            else
            {
                base.OnActionExecuting(context);
            }
        }
        private readonly Func<HttpContext, bool> IsLocalHost = httpContext =>
        {
            var remoteIp = httpContext.Connection.RemoteIpAddress;
            _logger.Info($"Request from ip address: {remoteIp}");
            // A null or non-loopback connection address is non-local whatever the headers say.
            if (remoteIp == null || !IPAddress.IsLoopback(remoteIp))
            {
                return false;
            }
            // Проверяем 'заголовок' оригинального адреса пользователя, полученный от внешнего прокси (nginx)
            if (httpContext.Request.Headers.ContainsKey(XRealIPHeader))
            {
                _logger.Info($"Header[{XRealIPHeader}]='{httpContext.Request.Headers[XRealIPHeader]}'");
                if (!IPAddress.TryParse(httpContext.Request.Headers[XRealIPHeader], out var realIp))
                {
                    _logger.Error($"Can't parse '{httpContext.Request.Headers[XRealIPHeader]}' to IPAddress");
                    return false;
                }
                return IPAddress.IsLoopback(realIp);
            }
            return true;
        };
    }
}
