using System.Net;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Storage;
using Newtonsoft.Json;
using NLog;
using RestSharp;

namespace LanroLia.Storage.Management.LicenseManager
{
    /// <summary>
    /// Talks to the licence service of this host over HTTP on 127.0.0.1 and the given port. The
    /// last licence info read is cached, and given back while the service cannot be reached.
    /// </summary>
    internal class LicenseManagerProvider : ILicenseManagerProvider
    {
        private const string LicenseInfoPath = "license";
        private const string ApplyLicensePath = "license/apply";
        private const string RemoveLicensePath = "license/remove";
        private const int RequestTimeoutMs = 5000;

        private static ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly Uri _serviceUrl;

        public LicenseManagerProvider(int port)
        {
            _serviceUrl = new Uri($"http://{IPAddress.Loopback}:{port}/");
        }

        public LicenseServiceInfo GetLicenseInfo(out bool cache)
        {
            try
            {
                var licenseInfo = JsonConvert.DeserializeObject<LicenseServiceInfo>(Execute(LicenseInfoPath, Method.Get, null));
                LicenseCache.Set(licenseInfo);
                cache = false;
                return licenseInfo;
            }
            catch (Exception ex)
            {
                _logger.Error($"Get license info error: {ex.Message}");
            }

            var cachedLicenseInfo = LicenseCache.Get();
            cache = cachedLicenseInfo != null;
            return cachedLicenseInfo;
        }

        public ActivateLicenseOperationResult ApplyLicense(string licenseContent)
        {
            try
            {
                return JsonConvert.DeserializeObject<ActivateLicenseOperationResult>(
                    Execute(ApplyLicensePath, Method.Post, new { License = licenseContent }));
            }
            catch (Exception ex)
            {
                _logger.Error($"Apply license error: {ex.Message}");
                return new ActivateLicenseOperationResult
                {
                    Success = false,
                    Message = Error.ERR_MSG_LICENSE_MANAGER_UNREACHABLE,
                    DetailedResult = DetailedResult.LicenseServiceUnreachable
                };
            }
        }

        public bool RemoveLicense()
        {
            return JsonConvert.DeserializeObject<LicenseRemoveResult>(Execute(RemoveLicensePath, Method.Post, null)).Success;
        }

        /// <summary>
        /// Returns the body of a successful answer; an unreachable service or an error status
        /// throws with the licence manager's unreachable message.
        /// </summary>
        private string Execute(string path, Method method, object body)
        {
            using var client = new RestClient(_serviceUrl);
            var request = new RestRequest(path, method) { Timeout = RequestTimeoutMs };
            if (body != null)
            {
                request.AddStringBody(JsonConvert.SerializeObject(body), DataFormat.Json);
            }

            var response = client.Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                _logger.Error($"License service answered {(int)response.StatusCode} to '{path}': {response.ErrorMessage ?? response.Content}");
                throw new InvalidOperationException(Error.ERR_MSG_LICENSE_MANAGER_UNREACHABLE);
            }

            return response.Content;
        }
    }

    /// <summary>
    /// The licence service of a Windows host, reached the same way on the default port.
    /// </summary>
    internal class WindowsLicenseManagerProvider : LicenseManagerProvider
    {
        private const int DefaultLicenseManagerPort = 8200;

        public WindowsLicenseManagerProvider() : base(DefaultLicenseManagerPort)
        {
        }
    }
}
