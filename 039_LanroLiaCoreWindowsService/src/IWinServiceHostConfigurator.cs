using System;

namespace LanroLia.Core.WindowsService
{
    /// <summary>
    /// Worker service parameters 
    /// </summary>
    public interface IWinServiceHostConfigurator
    {
        /// <summary>
        /// Service configuration action
        /// </summary>
        /// <param name="serviceConfigAction"></param>
        void Service(Action<IWinServiceConfiguration> serviceConfigAction);

        /// <summary>
        /// Sets the background service descriptions
        /// </summary>
        /// <param name="description"></param>
        void SetDescription(string description);

        /// <summary>
        /// Sets the background service display name
        /// </summary>
        /// <param name="displayName"></param>
        void SetDisplayName(string displayName);

        /// <summary>
        /// Sets the background service name
        /// </summary>
        /// <param name="serviceName"></param>
        void SetName(string serviceName);
    }
}
