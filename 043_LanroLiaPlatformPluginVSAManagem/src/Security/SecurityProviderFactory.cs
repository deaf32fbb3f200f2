using LanroLia.Common.Security;

namespace LanroLia.Platform.Plugin.VSAManagement.Security
{
    /// <summary>
    /// Main entry point for an interaction with VsaSecurityProvider object.
    /// </summary>
    public class SecurityProviderFactory
    {
        /// <summary>
        /// Every provider created by this factory shares these parameters and the single config
        /// provider below.
        /// </summary>
        private SSLCertificateParameters _defaultSslParams;
        private ISecurityConfigProvider _configProvider;

        /// <summary>
        /// Constructor of this class, which initializess instance by defaultSslParams argument provided.
        /// </summary>
        /// <param name="defaultSslParams">Ssl certificate parameters instance.</param>
        public SecurityProviderFactory(SSLCertificateParameters defaultSslParams)
        {
            _defaultSslParams = defaultSslParams;
            // The certificate config file is read once, here, so later changes to the file are not
            // picked up by this factory.
            _configProvider = new VsaSecurityConfigProvider();
        }

        /// <summary>
        /// Create IVsaSecurityProvuder implementation instance (VsaSecurityProvider), which is used for security objects
        /// managemement.
        /// </summary>
        public IVsaSecurityProvider Create()
        {
            // Each call returns a new provider; the third argument is always null.
            return new VsaSecurityProvider(_defaultSslParams, _configProvider, null);
        }
    }
}
