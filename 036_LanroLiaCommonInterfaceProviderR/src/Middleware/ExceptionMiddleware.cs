/*
 * Catches any exception thrown further down the ASP.NET Core pipeline, logs it with request
 * details and turns it into a JSON error response with status 500. InvokeAsync wraps the next
 * delegate. On failure, LogError writes an error entry, then HandleExceptionAsync writes the
 * response body. If headers were already sent, HandleExceptionAsync logs a warning instead. Both
 * log methods serialize the trace id, client address and port, method, path and exception as
 * indented JSON before logging.
 */
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.Log;
using Microsoft.AspNetCore.Http;
using NLog;
using Newtonsoft.Json;
using System;
using System.Reflection.Emit;
using System.Threading.Tasks;
using LanroLia.Utils.Serialization;

namespace LanroLia.Common.InterfaceProvider.Rest.Middleware
{
    using Task = System.Threading.Tasks.Task;

    public class ExceptionMiddleware
    {
        private readonly RequestDelegate _next;
        /// <summary>
        /// Created once per middleware instance and shared by every request it handles.
        /// </summary>
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public ExceptionMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task InvokeAsync(HttpContext httpContext)
        {
            try
            {
               // Exceptions from later middleware or the endpoint land in the catch and are not
               // rethrown, so outer components see a completed request.
               await _next.Invoke(httpContext);
            }
            catch (Exception ex)
            {
                // Logging comes first, so the error is recorded even when the response can no
                // longer be changed.
                LogError(httpContext, ex);
                await HandleExceptionAsync(httpContext, ex);
            }
        }

        private Task HandleExceptionAsync(HttpContext context, Exception exception)
        {
            // Once headers are sent, status code and content type can no longer be set, so the
            // response is left as it is.
            if(context.Response.HasStarted)
            {
                LogResponseHasStartedWarn(context, exception);
                return Task.CompletedTask;
            }

            context.Response.ContentType = "application/json";
            context.Response.StatusCode = 500;

            // The mapper gets status 500 and the exception message; if it returns null, the plain
            // message is written as the body.
            var error = ErrorCodeMapper.ToDefaultError(context.Response.StatusCode, exception.Message);

            return context.Response.WriteAsync(error != null
                ? JsonSerializationHelper.ToJsonNew(error)
                : exception.Message);
        }

        private void LogError(HttpContext context, Exception exception)
        {
            var log = new
            {
                TraceIdentifier = context.TraceIdentifier,
                Address = context.Connection.RemoteIpAddress.ToString(),
                Port = context.Connection.RemotePort,
                Method = context.Request.Method,
                Path = context.Request.Path,
                Exception = exception
            };

            var s = SerializeObject(log);
            // Serialization escapes line breaks in exception text as literal backslash sequences.
            // Replacing "\r\n" before "\n" restores real line breaks; in the reverse order, "\r\n"
            // would leave a stray literal "\r".
            s = s.Replace("\\r\\n", "\r\n").Replace("\\n", "\n");

            _logger.Error(exception.Message +" Info:"+Environment.NewLine+ s);
        }

        private void LogResponseHasStartedWarn(HttpContext context, Exception exception)
        {
            var log = new
            {
                TraceIdentifier = context.TraceIdentifier,
                Address = context.Connection.RemoteIpAddress.ToString(),
                Port = context.Connection.RemotePort,
                Method = context.Request.Method,
                Path = context.Request.Path,
                Exception = exception
            };

            var s = SerializeObject(log);
            s = s.Replace("\\r\\n", "\r\n").Replace("\\n", "\n");

            _logger.Warn("HTTP response already started. Info:"+Environment.NewLine+s);
        }

        private static string SerializeObject(object obj)
        {
            // Ignoring nulls and defaults drops such members from the output, for example a Port
            // of 0.
            var s = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore
            });

            return s;
        }
    }
}
