/*
 * Holds the configuration names for default network adapter settings, and the record that each
 * configured adapter entry is read into, which pairs an adapter name with its role.
 */
using LanroLia.Common.DTO.Appliance.Network;


namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.DefaultSettingsProvider
{
    internal class DefaultNetworkAdapterSettings
    {
        public string NetworkAdapterName { get; set; } = string.Empty;
        public DtoNetworkAdapterRoleType Role { get; set; }
    }

    internal class NetworkSettingsConfiguration
    {
        public const string DefaultNetworkSettings = "DefaultNetworkSettings";
        public const string NetworkAdaptersRoles = "NetworkAdaptersRoles";

        /// <summary>
        /// Key names used inside the settings section and inside each adapter entry.
        /// </summary>
        internal class Properties
        {
            public const string ValidationProperty = "StopOnInvalidSettings";
            public const string AdapterName = "AdapterName";
            public const string AdapterRole = "AdapterRole";
        }
    }
}
