/*
 * Synchronous JSON-over-HTTP helpers. Every public method funnels into Send, which builds the
 * request, blocks for the reply and throws on error statuses. The typed variants parse the reply
 * body with Json.NET. One static HttpClient serves all calls, so connections are reused and no
 * client is created per call.
 */
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Text;
using LanroLia.Utils.Serialization;
using Newtonsoft.Json;

namespace LanroLia.Utils.Communication
{
    /// <summary>
    /// JSON requests to a REST endpoint: the URL is the endpoint followed by the path, the body is
    /// sent as JSON (a string as it is), extra headers are added as given, and a reply other than
    /// 2xx throws <see cref="RestApiException"/>.
    /// </summary>
    public class RestClient
    {
        private static readonly HttpClient Client = new HttpClient();

        public static void POST(string endpoint, string path) => POST(endpoint, path, null);

        public static void POST(string endpoint, string path, object body, NameValueCollection headers = null)
        {
            Send(HttpMethod.Post, endpoint, path, body, headers);
        }

        public static T POST<T>(string endpoint, string path, NameValueCollection headers)
        {
            return Deserialize<T>(Send(HttpMethod.Post, endpoint, path, null, headers));
        }

        public static T POST<T>(string endpoint, string path, object body, NameValueCollection headers = null)
        {
            return Deserialize<T>(Send(HttpMethod.Post, endpoint, path, body, headers));
        }

        public static void PUT(string endpoint, string path, object body, NameValueCollection headers = null)
        {
            Send(HttpMethod.Put, endpoint, path, body, headers);
        }

        public static T Get<T>(string endpoint, string path, NameValueCollection headers = null)
        {
            return Deserialize<T>(Send(HttpMethod.Get, endpoint, path, null, headers));
        }

        private static string Send(HttpMethod method, string endpoint, string path, object body, NameValueCollection headers)
        {
            using var request = new HttpRequestMessage(method, (endpoint ?? string.Empty).TrimEnd('/') + path);
            request.Headers.Accept.ParseAdd("application/json");

            if (headers != null)
            {
                foreach (string key in headers)
                {
                    // TryAddWithoutValidation skips format checks. A content header such as
                    // Content-Type returns false on request headers and is dropped.
                    request.Headers.TryAddWithoutValidation(key, headers[key]);
                }
            }

            if (body != null)
            {
                // A string body is sent verbatim as the JSON text; anything else is serialized by
                // JsonSerializationHelper.
                var json = body as string ?? JsonSerializationHelper.ToJsonNew(body);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }

            using var response = Client.Send(request);
            // The body is read before the status check so the error message can include it.
            var content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            if (!response.IsSuccessStatusCode)
            {
                throw new RestApiException(response.StatusCode,
                    $"REST request '{method} {request.RequestUri}' failed: HTTP {(int)response.StatusCode} {response.ReasonPhrase}. {content}");
            }

            return content;
        }

        private static T Deserialize<T>(string content)
        {
            // An empty reply gives default(T), such as null for a class or 0 for int, instead of a
            // parse error.
            return string.IsNullOrEmpty(content) ? default : JsonConvert.DeserializeObject<T>(content);
        }
    }

    /// <summary>
    /// A REST reply with an error status.
    /// </summary>
    public class RestApiException : Exception
    {
        public RestApiException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// Same value as StatusCode under a second name.
        /// </summary>
        public HttpStatusCode ErrorCode => StatusCode;
    }
}
