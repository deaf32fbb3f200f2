using Microsoft.AspNetCore.Builder;

namespace LanroLia.Common.InterfaceProvider.Rest.Configuration
{
    /// <summary>
    /// Default and static file options a provider may give its web host; null keeps the framework defaults.
    /// </summary>
    public class WebConfiguration
    {
        public DefaultFilesOptions DefaultFiles { get; set; }
        public StaticFileOptions StaticFiles { get; set; }
    }
}
