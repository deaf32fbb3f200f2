/*
 * Collects service name, display name, description and the configuration callback as internal
 * fields for the runner to read.
 */
using System;

namespace LanroLia.Core.WindowsService
{
    class WinServiceConfigurator : IWinServiceHostConfigurator
    {
        internal WinServiceConfigurator()
        {
            // Name starts as the app domain's friendly name, so an empty SetName call leaves this
            // default.
            Name = AppDomain.CurrentDomain.FriendlyName;
        }

        public void Service(Action<IWinServiceConfiguration> serviceConfigAction)
        {
            ServiceConfigAction = serviceConfigAction;
        }

        public void SetDescription(string description)
        {
            Description = description;
        }

        public void SetDisplayName(string displayName)
        {
            // Null or empty display names are ignored, keeping any earlier value; SetDescription
            // has no such guard.
            if (string.IsNullOrEmpty(displayName))
                return;

            DisplayName = displayName;
        }

        public void SetName(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
                return;

            Name = serviceName;
        }

        internal Action<IWinServiceConfiguration> ServiceConfigAction;
        internal string Description;
        internal string DisplayName;
        internal string Name;
    }
}
