/*
 * Logs each HTTP request at debug level: a start entry with trace id, client address, port, method
 * and path, then the request body, then a finish entry with the response status. Nothing is logged
 * or read unless debug logging is enabled. Exceptions from later middleware are logged with their
 * stack trace and rethrown. The finish entry is written in the finally block, so it also appears
 * for failed requests. LogRequestBody buffers and reads the body, then rewinds it for downstream
 * readers.
 */
using LanroLia.Common.Log;
using Microsoft.AspNetCore.Http;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading.Tasks;

namespace LanroLia.Common.InterfaceProvider.Rest.Middleware
{
    using Task = System.Threading.Tasks.Task;

    public class RequestLoggingMiddleware
    {
        private readonly RequestDelegate _next;

        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public RequestLoggingMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                // The debug check also guards body buffering and reading, so requests cost nothing
                // extra when debug logging is off.
                if (_logger.IsDebugEnabled)
                {
                    LogRequestStarted(context);
                    LogRequestBody(context);
                }
                await _next.Invoke(context);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message + Environment.NewLine + e.StackTrace);
                // A bare throw keeps the original stack trace and passes the exception on to outer
                // middleware.
                throw;
            }
            finally
            {
                // Runs whether or not the next delegate threw; the logged status is whatever later
                // components had set by then.
                if (_logger.IsDebugEnabled)
                {
                    LogRequestFinished(context);
                }
            }
        }

        private void LogRequestStarted(HttpContext context)
        {
            var log = new
            {
                TraceIdentifier = context.TraceIdentifier,
                Address = context.Connection.RemoteIpAddress.ToString(),
                Port = context.Connection.RemotePort,
                Method = context.Request.Method,
                Path = context.Request.Path
            };

            var s = SerializeObject(log);

            _logger.Debug("HTTP request started. Info: "+Environment.NewLine + s);
        }

        private void LogRequestFinished(HttpContext context)
        {
            var log = new
            {
                TraceIdentifier = context.TraceIdentifier,
                Address = context.Connection.RemoteIpAddress.ToString(),
                Port = context.Connection.RemotePort,
                Method = context.Request.Method,
                Path = context.Request.Path,
                Status = context.Response.StatusCode
            };

            var s = SerializeObject(log);

            _logger.Debug("HTTP request finished. Info: "+ Environment.NewLine + s);
        }

        private void LogRequestBody(HttpContext context)
        {
            var request = context.Request;
            var enableRewind = false;
            try
            {
                // Buffering makes the body seekable, so it can be read here and read again
                // downstream. The flag is set only after this succeeds, so the finally block seeks
                // only a buffered stream.
                context.Request.EnableBuffering();
                enableRewind = true;
                var stream = new StreamReader(request.Body);
                // Blocks until the whole body is read into one string.
                var body = stream.ReadToEndAsync().GetAwaiter().GetResult();
                if (!string.IsNullOrEmpty(body))
                {
                    try
                    {
                        // Parsing and re-serializing pretty-prints JSON, so {"a":1} is logged over
                        // several lines. Non-JSON bodies such as form data fail to parse and are
                        // logged raw at trace level.
                        var jsonRequestBody = JToken.Parse(body).ToString();
                        _logger.Debug("Request body: " + Environment.NewLine+ jsonRequestBody);
                    }
                    catch (Exception)
                    {
                        _logger.Trace("Request body parse error! Body: " + body);
                    }
                }
            }
            finally
            {
                if (enableRewind)
                {
                    // Rewinds to position 0 so model binding reads the body from its start rather
                    // than from the end left by this read.
                    request.Body.Seek(0, SeekOrigin.Begin);
                }
            }
        }

        /// <summary>
        /// Produces indented JSON without null or default-valued members.
        /// </summary>
        private static string SerializeObject(object obj)
        {
            var s = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore
            });

            return s;
        }
    }
}
