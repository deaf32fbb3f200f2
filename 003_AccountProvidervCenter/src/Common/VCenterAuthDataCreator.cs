/*
 * Packs a vCenter plugin session into the authentication data of a single sign-on login.
 */
using System.Collections.Generic;

namespace AccountProvider.vCenter.Common
{
    /// <summary>
    /// Builds the authentication data of a vCenter SSO login from the plugin session.
    /// </summary>
    public static class VCenterAuthDataCreator
    {
        /// <summary>
        /// The keys are the ones VCenterAuthData reads, so a VCenterAuthData built from this
        /// LoginData gets the same URL and session id back, nulls included.
        /// </summary>
        public static IAuthenticationData Create(string sessionUrl, string sessionId)
        {
            return new VCenterAuthenticationData(new Dictionary<string, string>
            {
                { VCenterAuthData.SessionUrlKey, sessionUrl },
                { VCenterAuthData.SessionIdKey, sessionId },
            });
        }

        private sealed class VCenterAuthenticationData : IAuthenticationData, ISingleSignOnData
        {
            public VCenterAuthenticationData(IReadOnlyDictionary<string, string> loginData)
            {
                LoginData = loginData;
            }

            /// <summary>
            /// There is no username or password; the login rests only on the session values in
            /// LoginData.
            /// </summary>
            public string Username => null;

            public string Password => null;

            public string OriginSystem => AccountProviderDescriptor.OriginSystem;

            /// <summary>
            /// One object serves as both the authentication data and its SSO data.
            /// </summary>
            public ISingleSignOnData SSOData => this;

            public IReadOnlyDictionary<string, string> LoginData { get; }
        }
    }
}
