using Microsoft.OpenApi.Models;

namespace LanroLia.Common.InterfaceProvider.Rest.Configuration
{
    /// <summary>
    /// Swagger document and UI settings of a REST provider.
    /// </summary>
    public class SwaggerSettings
    {
        public bool IsConfigured { get; set; } = true;
        public string ApiFileName { get; set; }
        public string EndPointPath { get; set; }
        public string EndpointDescription { get; set; }
        public OpenApiContact Contact { get; set; }

        /// <summary>
        /// The same value as <see cref="Contact"/>, under the name some providers use.
        /// </summary>
        public OpenApiContact Contract
        {
            get => Contact;
            set => Contact = value;
        }
    }
}
