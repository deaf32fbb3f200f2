using Microsoft.Extensions.Configuration;

namespace LanroLia.Common.Configuration
{
    /// <summary>
    /// A collection of platform parameters. Platform parameters
    /// are name/value pairs which configure core theme services.
    /// </summary>
    public interface IPlatformParameters
    {
        /// <summary>
        /// Whether the given platform parameter exists
        /// </summary>
        /// <param name="paramName">The parameter name to check</param>
        bool Exists(string paramName);

        /// <summary>
        /// Attempt to get a parameter value from the given parameter name.
        /// </summary>
        bool TryGetParamValue(string paramName, out string paramValue);

        /// <summary>
        /// The Microsoft Configuration object as configured in the <see cref="LanroLia.Common.Configuration.Extensions.PlatformConfigBuilderExtensions"/>.<see cref="LanroLia.Common.Configuration.Extensions.PlatformConfigBuilderExtensions.WithPlatformAppConfigurationBuilder(LanroLia.Common.Configuration.IPlatformConfiguration,System.Func{LanroLia.Common.Configuration.IPlatformConfiguration,Microsoft.Extensions.Configuration.IConfigurationRoot})">CoreConfigBuilder.WithPlatformAppConfigurationBuilder</see> extension method.
        /// </summary>
        IConfigurationRoot AppConfig { get; }
        
        /// <summary>
        /// Sets the named parameter's value, so later Exists and TryGetParamValue calls for that
        /// name see it.
        /// </summary>
        void SetParamValue(string paramName, string paramValue);
    }
}
