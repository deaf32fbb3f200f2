using System.Collections.Generic;

namespace AccountProvider.vCenter.Common
{
    /// <summary>
    /// The vCenter plugin session carried in the SSO login data: the API gateway URL and the session id.
    /// </summary>
    public class VCenterAuthData
    {
        public const string SessionUrlKey = "vmware-api-gateway-url";
        public const string SessionIdKey = "vmware-api-session-id";

        public VCenterAuthData(IReadOnlyDictionary<string, string> loginData)
        {
            if (loginData == null)
                return;

            loginData.TryGetValue(SessionUrlKey, out var sessionUrl);
            loginData.TryGetValue(SessionIdKey, out var sessionId);
            SessionUrl = sessionUrl;
            SessionId = sessionId;
        }

        public string SessionUrl { get; }

        public string SessionId { get; }
    }
}
