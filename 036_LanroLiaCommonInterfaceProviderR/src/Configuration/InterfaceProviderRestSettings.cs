/*
 * Holds the options of a REST interface provider's web host as plain settable properties, with a
 * copy constructor that duplicates another instance by reflecting over its public properties.
 */
using LanroLia.Common.Security;

namespace LanroLia.Common.InterfaceProvider.Rest.Configuration
{
    /// <summary>
    /// Settings of a REST interface provider: ports, provider and API descriptions, the web content folder and
    /// which parts of the web host are configured.
    /// </summary>
    public class InterfaceProviderRestSettings
    {
        public InterfaceProviderRestSettings()
        {
        }

        /// <summary>
        /// Copies the given settings; null gives the defaults.
        /// </summary>
        public InterfaceProviderRestSettings(InterfaceProviderRestSettings settings)
        {
            // A null argument leaves the initializer defaults in place: UseHttps true and a fresh
            // SwaggerSettings.
            if (settings != null)
            {
                this.MemberwiseCloneTo(settings);
            }
        }

        public int API_port { get; set; }
        public int API_SSL_port { get; set; }
        public string ProviderName { get; set; }
        public string ProviderDescription { get; set; }
        public string ProviderVerStr { get; set; }
        public string ProviderApiVerStr { get; set; }
        public string ProviderApiName { get; set; }
        public string ProviderApiDescription { get; set; }
        public string ProviderTermsOfService { get; set; }
        public string LocalPath { get; set; }
        public bool RedirectToHTTPS { get; set; }
        public bool ConfigureSwagger { get; set; }
        public bool ConfigureIdentity { get; set; }
        public bool ConfigureCors { get; set; }
        public bool UseRequestLogging { get; set; }
        /// <summary>
        /// On unless turned off; the other flags default to false.
        /// </summary>
        public bool UseHttps { get; set; } = true;
        public bool UseLocalhost { get; set; }
        public SSLCertificateParameters SSLCertificateSettings { get; set; }
        /// <summary>
        /// Created here so a new instance never starts with a null Swagger.
        /// </summary>
        public SwaggerSettings Swagger { get; set; } = new SwaggerSettings();

        private void MemberwiseCloneTo(InterfaceProviderRestSettings source)
        {
            // Each public property is copied as its getter returns it, so reference-typed ones
            // such as Swagger end up shared between the copy and the source, not duplicated.
            foreach (var property in typeof(InterfaceProviderRestSettings).GetProperties())
            {
                property.SetValue(this, property.GetValue(source));
            }
        }
    }
}
