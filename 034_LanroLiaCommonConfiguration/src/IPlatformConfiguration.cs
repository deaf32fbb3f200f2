using System;

namespace LanroLia.Common.Configuration
{
    using System.Linq.Expressions;

    /// <summary>
    /// Represents the core platform configuration in terms of global settings, binding platform components and specifying
    /// platform parameters.
    /// </summary>
    public interface IPlatformConfiguration
    {
        /// <summary>
        /// Get an instance of the provided service type
        /// </summary>
        T GetServiceInstance<T>() where T : class;

        /// <summary>
        /// Register a service factory function to be used later by the platform to get an instance of the core platform
        /// service being registered.
        /// </summary>
        /// <param name="serviceConfigAction">A function denoting how to create an instance of the provided core platform service being requested</param>
        void RegisterService<T>(Func<IPlatformConfiguration, T> serviceConfigAction) where T : class;

        /// <summary>
        /// Register a new core platform service directly
        /// </summary>
        /// <param name="implementationInstance">The service instance to register</param>
        void RegisterService<T>(T implementationInstance) where T : class;

        /// <summary>
        /// The platform parameters of this configuration
        /// </summary>
        IPlatformParameters PlatformParameters { get; }

        /// <summary>
        /// This configuration's component bindings
        /// </summary>
        IPlatformComponentBinder PlatformComponents { get; }

        /// <summary>
        /// Gets or sets the build version of the component. 
        /// </summary>
        /// <remarks>Has no impact on the platform, set by the script which executes the build</remarks>
        string BuildVersion { get; set; }
    }

}
