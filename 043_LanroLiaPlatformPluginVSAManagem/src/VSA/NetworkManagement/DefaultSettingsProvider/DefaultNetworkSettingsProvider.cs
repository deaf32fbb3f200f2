/*
 * Reads default network adapter roles from the 'DefaultNetworkSettings' configuration section each
 * time GetNetworksSettings is called. Each child of 'NetworkAdaptersRoles' supplies an AdapterRole
 * and an AdapterName, which become one DefaultNetworkAdapterSettings. The section's
 * StopOnInvalidSettings flag is stored on the instance during the read. It decides whether a bad
 * entry throws InvalidOperationException or is logged and skipped. RefreshSettings and ConvertRole
 * are virtual, so a subclass can override how settings are read or how roles are parsed.
 */
using Microsoft.Extensions.Configuration;
using NLog;
using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.DefaultSettingsProvider
{
    internal class DefaultNetworkSettingsProvider : IDefaultNetworkSettingsProvider
    {
        /// <summary>
        /// Holds the flag from the most recent read. It stays false until a read finds the section,
        /// and a read that finds no section leaves the previous value in place.
        /// </summary>
        public bool StopOnInvalidSettings { get; protected set; }

        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private IConfigurationRoot _configurationRoot;

        public DefaultNetworkSettingsProvider(IConfigurationRoot configurationRoot)
        {
            _configurationRoot = configurationRoot;
        }

        public IReadOnlyCollection<DefaultNetworkAdapterSettings> GetNetworksSettings()
        {
            // Nothing is cached: every call re-reads the configuration and updates
            // StopOnInvalidSettings.
            return RefreshSettings();
        }

        protected virtual IReadOnlyCollection<DefaultNetworkAdapterSettings> RefreshSettings()
        {
            IConfigurationSection networkSettingsSection = _configurationRoot.GetSection("DefaultNetworkSettings");
            if (!networkSettingsSection.Exists())
            {
                _logger.Info("Default network settings section 'DefaultNetworkSettings' was not found in configuration file.");
                // A missing section is not an error even if strict mode was set earlier, because
                // the flag is read from that section only after this check.
                return new List<DefaultNetworkAdapterSettings>();
            }

            StopOnInvalidSettings = networkSettingsSection.GetValue<bool>("StopOnInvalidSettings", false);
            _logger.Info($"Stop in invalid default network settings: {StopOnInvalidSettings}");

            // GetSection returns an empty section rather than null when the key is absent. Absence
            // therefore shows up here as no children and is handled like an empty list.
            var networkAdapterRoleSection = networkSettingsSection.GetSection("NetworkAdaptersRoles")?.GetChildren().ToList();
            if (networkAdapterRoleSection == null || !networkAdapterRoleSection.Any())
            {
                _logger.Warn("The network adapters role section 'NetworkAdaptersRoles' was not found or are empty.");

                if (StopOnInvalidSettings)
                {
                    throw new InvalidOperationException("The network adapters role section 'NetworkAdaptersRoles' was not found or are empty. The service must be stopped.");
                }

                return new List<DefaultNetworkAdapterSettings>();
            }

            // 2 is only the initial capacity; further entries grow the list.
            List<DefaultNetworkAdapterSettings> networkAdapterSettings = new List<DefaultNetworkAdapterSettings>(2);
            foreach (IConfigurationSection networkAdapterRoleRoot in networkAdapterRoleSection)
            {
                // Each child needs both AdapterRole and AdapterName. A missing or empty one skips
                // the entry, or throws in strict mode.
                var networkAdapterRoleString = networkAdapterRoleRoot.GetValue<string>("AdapterRole");
                if (string.IsNullOrEmpty(networkAdapterRoleString))
                {
                    _logger.Warn("Network adapter role property 'AdapterRole' has an invalid value.");

                    if (StopOnInvalidSettings)
                    {
                        throw new InvalidOperationException("Network adapter role property 'AdapterRole' has an invalid value. The service must be stopped.");
                    }

                    continue;
                }

                var networkAdapterNameString = networkAdapterRoleRoot.GetValue<string>("AdapterName");
                if (string.IsNullOrEmpty(networkAdapterNameString))
                {
                    _logger.Warn("Network adapter name property 'AdapterName' has an invalid value.");

                    if (StopOnInvalidSettings)
                    {
                        throw new InvalidOperationException("Network adapter name property 'AdapterName' has an invalid value. The service must be stopped.");
                    }

                    continue;
                }

                try
                {
                    var role = ConvertRole(networkAdapterRoleString);
                    networkAdapterSettings.Add(new DefaultNetworkAdapterSettings
                    {
                        NetworkAdapterName = networkAdapterNameString,
                        Role = role
                    });
                }
                catch (Exception ex)
                {
                    // In strict mode an unknown role name is wrapped with the original exception
                    // as inner; otherwise it is only logged and the entry is dropped.
                    if (StopOnInvalidSettings)
                    {
                        throw new InvalidOperationException($"Role value '{networkAdapterRoleString}' parsing error. Message: '{ex.Message}'", ex);
                    }
                    else
                    {
                        _logger.Warn($"Role value '{networkAdapterRoleString}' parsing error. Message: '{ex.Message}'");
                    }
                }
            }

            return networkAdapterSettings;
        }

        /// <summary>
        /// Matches the four role names ignoring case under the invariant culture, so 'iSCSI' or
        /// 'ISCSI' both give ISCSI. Any other text, such as 'storage', throws
        /// NotSupportedException, and empty or null throws ArgumentException.
        /// </summary>
        protected virtual DtoNetworkAdapterRoleType ConvertRole(string roleName)
        {
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentException("The role value is empty or null.");
            }

            if (roleName.Equals("management", StringComparison.InvariantCultureIgnoreCase))
            {
                return DtoNetworkAdapterRoleType.Management;
            }

            if (roleName.Equals("iscsi", StringComparison.InvariantCultureIgnoreCase))
            {
                return DtoNetworkAdapterRoleType.ISCSI;
            }

            if (roleName.Equals("unassigned", StringComparison.InvariantCultureIgnoreCase))
            {
                return DtoNetworkAdapterRoleType.Unassigned;
            }

            if (roleName.Equals("replica", StringComparison.InvariantCultureIgnoreCase))
            {
                return DtoNetworkAdapterRoleType.Replica;
            }

            throw new NotSupportedException($"Role name '{roleName}' not supported.");
        }
    }
}
