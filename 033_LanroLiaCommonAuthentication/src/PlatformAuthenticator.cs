/*
 * Validates JWT strings against RSA public keys from certificate files under a configured
 * directory. The constructor calls Initialize, which reads the directory path from configuration
 * and creates the folder with a shell mkdir if it is absent. ValidateToken walks every file in
 * that directory and its subfolders and tries each one as a certificate. It returns the first
 * token that passes the signature and lifetime checks and has a subject. Failures are logged
 * rather than thrown, and null comes back when no certificate accepts the token.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using NLog;
using LanroLia.Utils.Linux;

using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.IdentityModel.Tokens.Jwt;

namespace LanroLia.Common.Authentication
{
    public class PlatformAuthenticator : IPlatformAuthenticator
    {
        private const string PlatformAuthenticatorConfigSection = "PlatformAuthenticatorConfig";
        private const string CertificatesDirectoryPathParameterName = "CertificatesDirectoryPath";
        private string _certificatesDirectoryPath;
        private ILogger _logger = LogManager.GetCurrentClassLogger();
        public PlatformAuthenticator (IConfigurationRoot config)
        {
            Initialize(config);
        }

        public void Initialize(IConfigurationRoot config)
        {
            IConfigurationSection platformAuthenticatorSection = config.GetSection (PlatformAuthenticatorConfigSection);
            if (platformAuthenticatorSection != null) 
            {
                _certificatesDirectoryPath = platformAuthenticatorSection.GetValue<string> (CertificatesDirectoryPathParameterName);
                if (!Directory.Exists (_certificatesDirectoryPath)) 
                {
                    _logger.Info ("Create folder: " + _certificatesDirectoryPath);
                    // The path is wrapped in single quotes, and each embedded quote becomes '\''
                    // so the path stays one shell argument, e.g. a'b becomes 'a'\''b'.
                    string quotedPath = "'" + (_certificatesDirectoryPath ?? string.Empty).Replace ("'", "'\\''") + "'";
                    BashHelper.ExecuteBashCommand ("mkdir -p " + quotedPath, 30);
                }
            }
        }

        public JwtSecurityToken ValidateToken (string jwtToken)
        {
            JwtSecurityToken securityToken = null;
            _logger.Info ("Validate token in folder: " + _certificatesDirectoryPath);
            // Every file of any name is tried, in enumeration order, so when several certificates
            // would accept the token the first one found decides the result.
            foreach (string certificateFile in Directory.EnumerateFiles (_certificatesDirectoryPath, "*", SearchOption.AllDirectories)) 
            {
                _logger.Info ("Certificate file: " + certificateFile);
                X509Certificate2 certificate = null;
                try 
                {
                    certificate = new X509Certificate2 (certificateFile);
                } 
                catch (Exception ex ) 
                {
                    // A file that cannot be loaded as a certificate is logged and skipped, and the
                    // loop moves on.
                    _logger.Error ("Certificate file '" + certificateFile + "' error: " + ex.Message);
                }
                if (certificate != null) {
                    try 
                    {
                        // If this throws, securityToken keeps its earlier value, which is still
                        // null because the loop stops at the first success, so the next
                        // certificate is tried.
                        securityToken = ValidateToken (jwtToken, certificate);
                    } 
                    catch (Exception ex) 
                    {
                        _logger.Error ("Validate token error: " + ex.Message);
                    }
                    if (securityToken != null)
                    {
                        _logger.Info ("Token is valid");
                        break;
                    }
                }
            }
            return securityToken;
        }

        /// <summary>
        /// Issuer and audience are not checked, and tokens without an expiry are accepted, but a
        /// present expiry and the signature against this certificate's RSA key must hold; failures
        /// throw to the caller.
        /// </summary>
        private JwtSecurityToken ValidateToken (string jwtToken, X509Certificate2 certificate)
        {
            RsaSecurityKey rsaSecurityKey = new RsaSecurityKey (certificate.GetRSAPublicKey ());
            var validationParameters = new TokenValidationParameters()
            {
                ValidateIssuer   = false,
                ValidateAudience = false,
                ValidateLifetime = true,
                RequireExpirationTime = false,
                ValidateIssuerSigningKey  = true,
                IssuerSigningKey = rsaSecurityKey
            };  
            var tokenHandler = new JwtSecurityTokenHandler();
            SecurityToken validatedToken;
            tokenHandler.ValidateToken(jwtToken, validationParameters, out validatedToken);
            JwtSecurityToken securityToken = validatedToken as JwtSecurityToken;
            // A token that validates but has an empty subject counts as a failure for this
            // certificate, so the caller keeps searching.
            if (securityToken != null && string.IsNullOrEmpty(securityToken.Subject)) 
            {
                _logger.Error ("Subject is required");
                return null;
            }
            return securityToken;
        }        
    }
}
