/*
 * Fetches JSON over HTTPS with a client certificate and turns the response into a typed object or
 * an exception. Get picks the certificate from a PluginCertificateStore by usage type.
 * DoSecuredGet builds a RestSharp client for the given base address and runs the GET.
 * TryGetResultFromRequest deserializes 200 or 201 bodies with Newtonsoft.Json and sends every
 * other status to ThrowResultException. That method rethrows the deepest inner error when it is an
 * authentication, Win32 or timeout failure, and otherwise raises a RestApiException.
 */
using System;
using System.ComponentModel;
using System.Net;
using NLog;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Utils.Communication;
using RestClient = RestSharp.RestClient;
using System.Security.Authentication;
using Newtonsoft.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin;

internal class PluginRestClient : LanroLia.Utils.Communication.RestClient
{

    public enum PluginCertificateUsageType
    {
        UseConsoleWebCertificate = 0,
        UsePluginClusterCertificate = 1
    }

    public static T? TryGetResultFromRequest<T>(RestResponse response)
    {
        // Accept HTTP codes 200 and 201
        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
        {
            // A null body is passed as an empty string, so deserialization always gets a non-null
            // input.
            return JsonConvert.DeserializeObject<T>(response.Content ?? string.Empty);
        }

        ThrowResultException(response);
        return default(T);
    }

    private static Exception? RetrieveInnerException(RestResponse response)
    {
        // Starts one level below ErrorException when there is an inner exception, then walks down
        // to the innermost one. For example, a WebException wrapping an IOException wrapping an
        // AuthenticationException yields the AuthenticationException. Returns null when the
        // response carries no exception.
        var innerException = response.ErrorException?.InnerException ?? response.ErrorException;
        while (innerException?.InnerException != null)
        {
            innerException = innerException.InnerException;
        }

        return innerException;
    }

    private static void ThrowResultException(RestResponse response)
    {
        var innerException = RetrieveInnerException(response);
        // Only these kinds escape under their own type. All other failures fall through, including
        // HTTP error statuses with no exception.
        switch (innerException)
        {
            case AuthenticationException:
            case Win32Exception:
                throw innerException;
            case WebException { Status: WebExceptionStatus.Timeout }:
                throw innerException;
        }

        // Line breaks are stripped so the body fits a one-line message. ErrorMessage, when set, is
        // used instead of this text.
        var reason = response.Content?.Replace("\n", "").Replace("\r", "") ?? string.Empty;
        throw new RestApiException(response.StatusCode, response.ErrorMessage ?? $"Backup REST error: HTTP StatusCode:{response?.StatusCode}', Description:'{reason}'");
    }

    public static TResult? Get<TResult>(string ip, string endpoint, PluginCertificateUsageType certType = PluginCertificateUsageType.UseConsoleWebCertificate) where TResult : class
    {
        X509Certificate2? useCert;
        // Any other value, including the default, uses the HTTPS certificate.
        if (certType == PluginCertificateUsageType.UsePluginClusterCertificate)
        {
            var certStore = new PluginCertificateStore();
            var entryCluster = certStore.GetClusterCertificate();
            useCert = entryCluster?.Certificate;
        }
        else
        {
            var certStore = new PluginCertificateStore();
            var entryCluster = certStore.GetHttpsCertificate();
            useCert = entryCluster?.Certificate;
        }

        return DoSecuredGet<TResult>(ip, endpoint, useCert);
    }

#pragma warning disable CA1068
    private static TResult? DoSecuredGet<TResult>(string ip, string endpoint, in X509Certificate2? useCert) where TResult : class
    {
        var request = new RestRequest(endpoint, Method.Get);

        // ignore self signed SSL certificate of the server
        if (useCert == null)
        {
            // A missing certificate fails before any client is built or request is sent.
            throw new Exception("No valid SSL certificate found.");
        }

        // A new client is built on every call and presents the chosen certificate as its client
        // certificate.
        var client = new RestClient(new RestClientOptions
        {
            BaseUrl = new Uri(ip),
            RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return true; },
            ClientCertificates = new X509CertificateCollection
            {
                    useCert
            }
        });
        client.UseNewtonsoftJson();

        client.AddDefaultHeader("Accept", "application/json");

        return TryGetResultFromRequest<TResult>(client.Execute(request));
    }
#pragma warning restore CA1068
}
