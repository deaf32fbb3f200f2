using Microsoft.Extensions.Configuration;

using NLog;

using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace LanroLia.Core.Appliance.Network
{
    internal class DefaultNetworkSettings
    {
        /// <summary>
        /// Gets or sets the name of the network adapter for the management role.
        /// </summary>
        /// <value>
        /// The name of the network adapter.
        /// </value>
        public string NetworkAdapterName { get; set; }
    }

    /// <summary>
    /// Represents a network settings configuration section.
    /// </summary>
    internal class NetworkSettingsConfiguration
    {
        /// <summary>
        /// Default network settings section name.
        /// </summary>
        public const string DefaultNetworkSettings = "DefaultNetworkSettings";
        /// <summary>
        /// Network adapters with the role collection name.
        /// </summary>
        public const string NetworkAdaptersRoles = "NetworkAdaptersRoles";
        /// <summary>
        /// Represents a configuration properties.
        /// </summary>
        internal class Properties
        {
            /// <summary>
            /// Validation on an invalid setting.
            /// </summary>
            public const string ValidationProperty = "StopOnInvalidSettings";
            /// <summary>
            /// Network adapter name.
            /// </summary>
            /// <remarks>
            /// For example, 'eth0'.
            /// </remarks>
            public const string AdapterName = "AdapterName";
            /// <summary>
            /// A network adapter role:
            /// <list type="bullet">
            /// <item><term>management</term><description>for management role.</description></item>
            /// </list>
            /// </summary>
            public const string AdapterRole = "AdapterRole";
        }
    }

    /// <summary>
    /// Reads the configuration on every call and returns the adapter name for the first entry with
    /// the management role, or null.
    /// </summary>
    internal class DefaultNetworkSettingsProvider : IDefaultNetworkSettingsProvider
    {
        private IConfigurationRoot _configurationRoot;
        
        /// <summary>
        /// Set on each refresh, so it reflects only the most recent read of the section.
        /// </summary>
        public bool StopOnInvalidSettings { get; protected set; }
        
        private ILogger _logger = LogManager.GetCurrentClassLogger();

        public DefaultNetworkSettingsProvider(IConfigurationRoot configurationRoot)
        {
            this._configurationRoot = configurationRoot;
        }

        /// <summary>
        /// Gets the default network settings.
        /// </summary>
        /// <returns></returns>
        public DefaultNetworkSettings GetNetworkSettings()
        {
            return RefreshSettings();
        }

        /// <summary>
        /// Refreshes the settings created for default network;
        /// </summary>
        /// <returns></returns>
        protected virtual DefaultNetworkSettings RefreshSettings()
        {
            //Default network settings section.
            var defaultNetworkSettingSection = _configurationRoot.GetSection(NetworkSettingsConfiguration.DefaultNetworkSettings);
            // A missing section only logs and returns null; StopOnInvalidSettings is not read yet,
            // so it never throws here.
            if (!defaultNetworkSettingSection.Exists())
            {
                _logger.Info($"Default network settings section '{NetworkSettingsConfiguration.DefaultNetworkSettings}' was not found in configuration file.");
                return null;
            }

            //Validation on an invalid setting. The property is default false;
            StopOnInvalidSettings = defaultNetworkSettingSection.GetValue(NetworkSettingsConfiguration.Properties.ValidationProperty, defaultValue: false);
            _logger.Info($"Stop in invalid default network settings: {StopOnInvalidSettings}");

            //Network adapters roles section.
            var networkAdaptersRoles = defaultNetworkSettingSection.GetSection(NetworkSettingsConfiguration.NetworkAdaptersRoles)?.GetChildren().ToList();

            // A missing or empty roles list throws only when StopOnInvalidSettings is true;
            // otherwise null is returned.
            if (networkAdaptersRoles == null || !networkAdaptersRoles.Any())
            {
                _logger.Warn($"The network adapters role section '{NetworkSettingsConfiguration.NetworkAdaptersRoles}' was not found or are empty.");
                if (StopOnInvalidSettings)
                    throw new InvalidOperationException(
                        $"The network adapters role section '{NetworkSettingsConfiguration.NetworkAdaptersRoles}' was not found or are empty. The service must be stopped.");
                return null;
            }

            foreach (var networkAdaptersRole in networkAdaptersRoles)
            {
                var networkAdapterRole = networkAdaptersRole.GetValue<string>(NetworkSettingsConfiguration.Properties.AdapterRole);
                // An entry with no role is skipped unless stopping is enabled, and the loop moves
                // on to the next entry.
                if (string.IsNullOrEmpty(networkAdapterRole))
                {
                    _logger.Warn($"Network adapter role property '{NetworkSettingsConfiguration.Properties.AdapterRole}' has an invalid value.");
                    if (StopOnInvalidSettings)
                        throw new InvalidOperationException(
                            $"Network adapter role property '{NetworkSettingsConfiguration.Properties.AdapterRole}' has an invalid value. The service must be stopped.");
                }
                else
                {
                    //Default network adapter role;
                    var defaultAdapterRole = "management";
                    // Case-insensitive match, so "Management" and "MANAGEMENT" also select the
                    // adapter.
                    if (networkAdapterRole.Equals(defaultAdapterRole, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var adapterName = networkAdaptersRole.GetValue<string>(NetworkSettingsConfiguration.Properties.AdapterName);
                        // The first management entry decides the result: a blank name returns null
                        // without checking later management entries.
                        if (string.IsNullOrEmpty(adapterName))
                        {
                            _logger.Warn($"Network adapter name property '{NetworkSettingsConfiguration.Properties.AdapterName}' has an invalid value.");
                            if (StopOnInvalidSettings)
                                throw new InvalidOperationException(
                                    $"Network adapter name property '{NetworkSettingsConfiguration.Properties.AdapterName}' has an invalid value. The service must be stopped.");
                            return null;
                        }
                        else
                        {
                            return new DefaultNetworkSettings() { NetworkAdapterName = adapterName };
                        }
                    }
                }
            }
            // Reached when no entry carries the management role; this is not treated as invalid
            // and never throws.
            return null;
        }
    }
}
