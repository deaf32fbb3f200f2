/*
 * Exposes the storage service connection settings as properties that read one configuration
 * section on every access, so later configuration reloads are picked up.
 */
using Microsoft.Extensions.Configuration;

namespace LanroLia.Storage.Management.Storage
{
    /// <summary>
    /// Reads the storage service's connection settings from the "Miverel" section; the address
    /// defaults to this host.
    /// </summary>
    internal class MiverelSettingsProvider : IMiverelSettingsProvider
    {
        private const string SectionName = "Miverel";
        private const string DefaultIpAddress = "127.0.0.1";
        private readonly IConfigurationSection _section;

        public MiverelSettingsProvider(IConfigurationRoot configurationRoot)
        {
            _section = configurationRoot.GetSection(SectionName);
        }

        /// <summary>
        /// Only IpAddress has a default. A missing Port reads as 0, and missing text settings read
        /// as null.
        /// </summary>
        public string IpAddress => _section.GetValue(nameof(IpAddress), DefaultIpAddress);
        public string Login => _section[nameof(Login)];
        public string Password => _section[nameof(Password)];
        public int Port => _section.GetValue<int>(nameof(Port));
        public string SyncAddress => _section[nameof(SyncAddress)];
        public string HeartbeatAddress => _section[nameof(HeartbeatAddress)];
    }
}
