using NLog;
using Newtonsoft.Json;
using RestSharp.Serializers.NewtonsoftJson;
using LanroLia.Utils.Communication;
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using static RestSharp.RestClientExtensions;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware
{
    /// <summary>
    /// The web client class.
    /// </summary>
    internal class PluginRestClient : RestClient
    {
        /// <summary>
        /// Selects which stored certificate Get presents as the client certificate; the console web
        /// certificate is the default.
        /// </summary>
        public enum PluginCertificateUsageType
        {
            UseConsoleWebCertificate,
            UsePluginClusterCertificate
        }

        /// <summary>
        /// Parses the rest response and performs some validation checks based on the expected result type.
        /// </summary>
        /// <typeparam name="T">The type of the result.</typeparam>
        /// <param name="response">The rest response object.</param>
        /// <returns>An object of type <see cref="T"/>.</returns>
        public static T TryGetResultFromRequest<T>(RestSharp.RestResponse response)
        {
            // Only 200 and 201 are deserialized; every other status is turned into an exception.
            if (response?.StatusCode == HttpStatusCode.OK || response?.StatusCode == HttpStatusCode.Created)
            {
                var result = JsonConvert.DeserializeObject<T>(response.Content);
                return result;
            }
            else
            {
                ThrowResultException(response);
                // Not reached, because ThrowResultException always throws; it only gives every
                // path a return value.
                return default;
            }
        }

        /// <summary>
        /// Walks to the innermost exception of the chain, or returns null when the request recorded
        /// no error.
        /// </summary>
        private static Exception RetrieveInnerException(RestSharp.RestResponse response)
        {
            var ex = response.ErrorException?.InnerException ?? response.ErrorException;
            while (ex?.InnerException != null)
            {
                ex = ex.InnerException;
            }

            return ex;
        }

        private static void ThrowResultException(RestSharp.RestResponse response)
        {
            var innerEx = RetrieveInnerException(response);

            // Authentication, Win32 and timeout failures are rethrown as the original exception,
            // so callers see the transport cause instead of a RestApiException.
            if (innerEx is AuthenticationException)
            {
                throw innerEx;
            }

            if (innerEx is Win32Exception)
            {
                throw innerEx;
            }

            if ((innerEx as WebException)?.Status == WebExceptionStatus.Timeout)
            {
                throw innerEx;
            }

            // Line breaks are stripped so the body fits into a single-line message.
            var content = response?.Content?.Replace("\n", "").Replace("\r", "");

            var statusCode = response.StatusCode;
            // RestSharp's own error message takes precedence over the built text; the status code
            // is passed to RestApiException either way.
            var messageBase = response.ErrorMessage ?? $"Backup REST error: HTTP StatusCode:{response?.StatusCode}', Description:'{content}'";

            throw new RestApiException(statusCode, messageBase);
        }

        /// <summary>
        /// Executes a get command against the provided relative URI.
        /// </summary>
        /// <typeparam name="TResult">The type which the result should be mapped to.</typeparam>
        /// <param name="ip">The ip address.</param>
        /// <param name="endpoint">The destination endpoint.</param>
        /// <returns>An object of type <see cref="T"/>.</returns>
        public static TResult Get<TResult>(string ip, string endpoint, PluginCertificateUsageType certType = PluginCertificateUsageType.UseConsoleWebCertificate) where TResult : class
        {
            // When the store holds no matching certificate this yields null, and DoSecuredGet then
            // throws.
            var useCert = certType == PluginCertificateUsageType.UsePluginClusterCertificate ? new PluginCertificateStore(null).GetClusterCertificate()?.Certificate : new PluginCertificateStore(null).GetHttpsCertificate()?.Certificate;

            return DoSecuredGet<TResult>(ip, endpoint, useCert);
        }

        /// <summary>
        /// Executes a get command against the provided relative URI.
        /// </summary>
        /// <typeparam name="TResult">The type which the result should be mapped to.</typeparam>
        /// <param name="ip">The ip address.</param>
        /// <param name="endpoint">The destination endpoint.</param>
        /// <param name="useCert">The client certificate.</param>
        /// <returns>An object of type <see cref="T"/>.</returns>
        public static TResult Get<TResult>(string ip, string endpoint, in X509Certificate2 useCert) where TResult : class
        {
            return DoSecuredGet<TResult>(ip, endpoint, useCert);
        }

        private static TResult DoSecuredGet<TResult>(string ip, string endpoint, in X509Certificate2 useCert) where TResult : class
        {
            var request = new RestSharp.RestRequest(endpoint, RestSharp.Method.Get);

            if (useCert == null)
            {
                throw new Exception("No valid SSL certificate found.");
            }

            // ip must be an absolute URI, since new Uri throws otherwise; endpoint is resolved
            // relative to it.
            var clientOptions = new RestSharp.RestClientOptions()
            {
                BaseUrl = new Uri(ip),
                RemoteCertificateValidationCallback = new RemoteCertificateValidationCallback(
                    (sender, certificate, chain, sslPolicyErrors) =>
                    {
                        return true;
                    }),
                ClientCertificates = new X509CertificateCollection()
                {
                    useCert
                },
            };
            // A new client is built for every call, so the certificate chosen for this request is
            // bound to its own options.
            var restClient = new RestSharp.RestClient(clientOptions).UseNewtonsoftJson();
            restClient.AddDefaultHeader("Accept", "application/json");    // VAPI on vCenter answers by default in XML format

            var response = restClient.Execute(request);
            return TryGetResultFromRequest<TResult>(response);
        }
    }
}
