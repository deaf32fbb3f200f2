namespace LanroLia.Common.Authentication
{
    /// <summary>
    /// Holds the certificates directory path as a plain settable property.
    /// </summary>
    public class PlatformAuthenticatorSettings 
    {
        public string CertificatesDirectoryPath {get;set;}
    }
}
