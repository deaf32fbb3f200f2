/*
 * Holds log and exception message templates grouped by severity into nested Info, Error and
 * Warning classes. Templates with {n} placeholders need string.Format-style arguments covering
 * every index they use, or formatting throws a FormatException.
 */
using System.Linq;

namespace LanroLia.NetworkManager.Network.Resources
{
    class NetworkMessages
    {
        /// <summary>
        /// Progress messages; HostNameChanged takes the old name as {0} and the new name as {1}.
        /// </summary>
        internal class Info
        {
            public const string HostNameChanged = "Host name was changed from [{0}] to [{1}]";
            public const string UpdatingNetworkAdapterSettings = "Updating network adapter settings for adapter [{0}]";
            public const string NetworkAdapterSettingsUpdated = "Network adapter settings for adapter [{0}] were updated successfully.";
            public const string UpdatingAdapterRoles = "Updating adapter roles.";
            public const string UpdatingConfigForAdapter = "Updating cluster config on changing adapter IP or/and Roles.";
        }

        /// <summary>
        /// Failure messages; most take an adapter ID, IP or prefix as {0}, and the three without
        /// placeholders are complete as written.
        /// </summary>
        internal class Error
        {
            public const string NetworkAdapterNotFound = "Could not find network adapter [{0}]!";
            /// <summary>
            /// Both script templates take a message as {0} and extra error data as {1}, placed on a
            /// new line.
            /// </summary>
            public const string NetworkScriptErrorOnSet = "Error updating network adapter settings! Message: [{0}] \nError Data: [{1}]";
            public const string NetworkScriptErrorOnGet = "Error getting network adapter settings! Message: [{0}] \nError Data: [{1}]";
            public const string InvalidNetmaskPrefixLength = "Invalid Netmask Prefix length [{0}]";
            public const string GetNodeNetworkFailed = "Failed to get node network info!";
            public const string GetPartnerNodeNetworkFailed = "Failed to get network info from partner node!";
            public const string FailedParseScriptOutputOnUpdateAdapter = "Failed to parse script output on updating adapter settings!";
            public const string IPMustBeProvidedWhenUpdatingNewNetworkInterface = "IP must be provided when updating a new network interface!";
            public const string RoleMustBeProvidedWhenUpdatingNewNetworkInterface = "At least one role must be provided when updating a new network interface!";
            public const string FailedToAddIPAlreadyExistsInConfig = "Failed to add network interface: another interface with provided IP [{0}] already exists in config!";
            public const string UpdatedAdapterNotFound = "Failed to updater network adapter! Could not find adapter with provided ID [{0}]!";
        }

        /// <summary>
        /// Non-fatal read and parse problems; templates with two placeholders take the offending
        /// value as {0} and the adapter as {1}.
        /// </summary>
        internal class Warning
        {
            public const string CouldNotReadMacAddress = "Error reading MAC address: [{0}]. Adapter: [{1}]";
            public const string CouldNotReadIPAddress = "Error reading IP address: [{0}]. Adapter: [{1}]";
            public const string CouldNotReadDNSAddress = "Error reading DNS address: [{0}]. Adapter: [{1}]";

            /// <summary>
            /// Takes only the adapter as {0}.
            /// </summary>
            public const string MacAddressNotFound = "MAC address not found. Adapter: [{0}]";
            public const string CouldNotParseNicPort = "Failed to parse Port: [{0}]. Adapter: [{1}]";
            public const string CouldNotParseNicDuplexMode = "Failed to parse Duplex Mode: [{0}]. Adapter: [{1}]";
            /// <summary>
            /// Takes only the adapter as {0}.
            /// </summary>
            public const string ThroughputInfoNotFound = "No throughput info found for adapter [{0}]!";

            /// <summary>
            /// Role messages; only AdapterRoleNotFound has a placeholder, the two others are
            /// complete as written.
            /// </summary>
            public const string AdapterRoleNotFound = "Could not find adapter role in config! Adapter: [{0}]";
            public const string NoAdapterRolesReceived = "No roles received to update adapter! Skipping roles update.";
            public const string NoAllowedAdapterRolesReceived = "No allowed roles received to update adapter! Skipping roles update.";
        }
    }
}
