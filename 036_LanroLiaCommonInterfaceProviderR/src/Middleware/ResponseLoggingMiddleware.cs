/*
 * Captures each response body and logs it at trace level. For the duration of the next delegate,
 * Response.Body is swapped for a memory stream. The buffered content is then read, copied to the
 * original stream, and the original stream is restored. Content that parses as JSON is
 * pretty-printed; anything else is logged raw. Exceptions are logged and rethrown.
 */
using LanroLia.Common.Log;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading.Tasks;

namespace LanroLia.Common.InterfaceProvider.Rest.Middleware
{
    using Task = System.Threading.Tasks.Task;

    public class ResponseLoggingMiddleware
    {
        private readonly RequestDelegate _next;

        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public ResponseLoggingMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                using (var memory = new MemoryStream())
                {
                    var originalStream = context.Response.Body;
                    // Everything later components write goes into this buffer instead of to the
                    // client.
                    context.Response.Body = memory;
                    await _next.Invoke(context);

                    // Writing leaves the position at the end, so the buffer is rewound before
                    // reading; the second rewind lets the copy send the full content.
                    memory.Seek(0, SeekOrigin.Begin);
                    var content = await new StreamReader(memory).ReadToEndAsync();
                    memory.Seek(0, SeekOrigin.Begin);

                    // The client receives the bytes only here, after the rest of the pipeline has
                    // finished.
                    await memory.CopyToAsync(originalStream);
                    context.Response.Body = originalStream;

                    if (!string.IsNullOrEmpty(content))
                    {
                        try
                        {
                            var jsonResponseBody = JToken.Parse(content).ToString();
                            _logger.Trace("Response body: "+Environment.NewLine + jsonResponseBody);
                        }
                        catch (Exception)
                        {
                            _logger.Trace("Response body parse error! Body: " + content);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The fallback to an empty string keeps the log call from getting a null message.
                _logger.Error(e.Message??"");
                _logger.Debug("Stack Trace: " + e.StackTrace);
                throw;
            }
        }
    }
}
