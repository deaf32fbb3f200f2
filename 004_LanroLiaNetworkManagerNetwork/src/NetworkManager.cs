/*
 * Keeps one shared cache of the host name and adapter list, filled through a configuration manager
 * chosen once at construction from appsettings.json or, failing that, the Ubuntu major version.
 * Readers take a read lock and get the cached values; changes go through the configuration manager
 * under a write lock and then replace the cached data. Refresh reloads both values, and the
 * constructor calls it after creating the lock and the manager, so the cache is filled before
 * first use.
 */
using NLog;
using LanroLia.Utils;
using LanroLia.Utils.Linux;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Configuration;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;

namespace LanroLia.NetworkManager.Network
{
    public class NetworkManager : Singleton<NetworkManager>, INetworkManager
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private const int UBUNTU_VERSION_20 = 20;
        private const int UBUNTU_VERSION_16 = 16;
        private const string CONFIG_FILE_NAME = "appsettings.json";
        /// <summary>
        /// Colon-separated keys into appsettings.json as read by
        /// Microsoft.Extensions.Configuration.
        /// </summary>
        private const string LINUX_NETWORK_MANAGER_VALUE = "GeneralOptions:LinuxNetworkManager";
        private const string NETWORK_MANAGER_NMCLI_VALUE = "nmcli";
        private const string NETWORK_MANAGER_NETPLAN_VALUE = "netplan";
        private const string NETWORK_ADAPTER_HARDCODE_CONFIG = "NetworkAdapterHardCodeConfig:Adapters";
        private const string HOST_NAME_FILE_VALUE = "GeneralOptions:HostNameFile";
        private const string HOSTS_FILE_VALUE = "GeneralOptions:HostsFile";

        private readonly INetworkConfigurationManager _netConfigManager;
        private readonly ReadWriteLockSlim _lock;
        private string _hostName;
        private List<NetworkAdapterInfo> _adapters;

        /// <summary>
        /// The lock and manager must be assigned before Refresh, which uses both.
        /// </summary>
        private NetworkManager()
        {
            _lock = new ReadWriteLockSlim();
            _netConfigManager = InitializeNetworkConfigurationManager();
            Refresh();
        }

        /// <summary>
        /// Off Linux, or when anything here throws, the generic NetworkConfigurationManager is
        /// used. On Linux a "netplan" setting selects the script-based manager, "nmcli" selects
        /// NetworkConfigurationManagerLinux, and any other value, including a missing file or key,
        /// falls back to Ubuntu version detection.
        /// </summary>
        private INetworkConfigurationManager InitializeNetworkConfigurationManager()
        {
            _logger.Info("Initialize Network Configuration Manager");
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    var builder = new ConfigurationBuilder()
                        .SetBasePath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                        .AddJsonFile(CONFIG_FILE_NAME, optional: true, reloadOnChange: false);
                    var configuration = builder.Build();
                    
                    string linuxManager = configuration.GetValue<string>(LINUX_NETWORK_MANAGER_VALUE);
                    _logger.Debug("LinuxNetworkManager settings from config: " + linuxManager);

                    // A missing section binds to null, which is replaced by an empty list so the
                    // hard-coder always gets a list.
                    var pointConfigList = configuration.GetSection(NETWORK_ADAPTER_HARDCODE_CONFIG)
                        .Get<List<NetworkAdapterHardcodeConfig>>() ?? new List<NetworkAdapterHardcodeConfig>();
                    
                    switch (linuxManager)
                    {
                        case NETWORK_MANAGER_NETPLAN_VALUE:
                            return new ScriptNetworkConfigurationManager(new AdapterInfoHardCoder(pointConfigList),
                                configuration.GetValue<string>(HOST_NAME_FILE_VALUE), configuration.GetValue<string>(HOSTS_FILE_VALUE));
                        case NETWORK_MANAGER_NMCLI_VALUE:
                            return new NetworkConfigurationManagerLinux();
                        default:
                            return ParseOsVersion();
                    }
                }

                return new NetworkConfigurationManager();
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not the stack trace.
                _logger.Error("Failed to initialize Network Configuration Manager: " + e.Message);
                return new NetworkConfigurationManager();
            }
        }

        private INetworkConfigurationManager ParseOsVersion()
        {
            _logger.Debug("Get Ubuntu OS version");
            var ubuntuVersion = OsServices.GetCurrentUbuntuOsVersion();
            _logger.Debug($"ubuntuVersion: {ubuntuVersion}");
            // Only the major version decides: 16 gives the Ubuntu 16 manager, 20 gives
            // NetworkConfigurationManagerLinux, and any other value such as 18 gives the generic
            // manager.
            switch (ubuntuVersion.Major)
            {
                case UBUNTU_VERSION_16:
                    return new NetworkConfigurationLinUbuntu16();
                case UBUNTU_VERSION_20:
                    return new NetworkConfigurationManagerLinux();
                default:
                    return new NetworkConfigurationManager();
            }
        }

        public string HostName
        {
            get
            {
                using (_lock.ReadLock())
                {
                    return _hostName;
                }
            }
            set
            {
                using (_lock.WriteLock())
                {
                    // The name is read back after setting it, so the cache holds what the manager
                    // reports rather than the value assigned; holding the write lock keeps readers
                    // from seeing the old name in between.
                    _netConfigManager.SetHostName(value);
                    _hostName = _netConfigManager.GetHostName();
                }
            }
        }

        public int AdaptersCount
        {
            get
            {
                using (_lock.ReadLock())
                {
                    return _adapters.Count;
                }
            }
        }

        public NetworkAdapterInfo FirstAdapter
        {
            get
            {
                using (_lock.ReadLock())
                {
                    // An empty list yields null rather than throwing.
                    return _adapters.Count > 0 ? _adapters[0] : null;
                }
            }
        }


        /// <summary>
        /// Returns the cached list itself, not a copy; the lock covers only handing over the
        /// reference, and later updates replace the cached list instead of changing it.
        /// </summary>
        public List<NetworkAdapterInfo> GetNetworkAdapters()
        {
            using (_lock.ReadLock())
            {
                return _adapters;
            }
        }

        public NetworkAdapterInfo GetNetworkAdapter(string adapterId)
        {
            using (_lock.ReadLock())
            {
                // Returns null when no cached adapter has this id; ids are compared with ordinal
                // string equality.
                return _adapters.FirstOrDefault(i => i.Id == adapterId);
            }
        }

        public void UpdateNetworkAdapterSettings(string adapterId, NetworkAdapterSettings settings)
        {
            using (_lock.WriteLock())
            {
                // If the manager throws here, the write lock is still released and the cache is
                // left as it was.
                _netConfigManager.UpdateNetworkAdapterSettings(adapterId, settings);

                var index = _adapters.FindIndex(i => i.Id == adapterId);
                // An id missing from the cache causes a full reload of the adapter list instead of
                // a single lookup.
                if (index == -1)
                {
                    _adapters = _netConfigManager.GetNetworkAdapters();
                }
                else
                {
                    // The list is copied and the one entry replaced, so a list already returned by
                    // GetNetworkAdapters keeps its old contents.
                    var adapters = new List<NetworkAdapterInfo>(_adapters);
                    adapters[index] = _netConfigManager.GetNetworkAdapter(adapterId);
                    _adapters = adapters;
                }
            }
        }

        public void Refresh()
        {
            // Both slow queries run before taking the lock, so readers are not blocked meanwhile
            // and a failing query leaves the cache untouched; with two concurrent calls, the last
            // one to take the lock wins.
            var hostName = _netConfigManager.GetHostName();
            var adapters = _netConfigManager.GetNetworkAdapters();
            using (_lock.WriteLock())
            {
                _hostName = hostName;
                _adapters = adapters;
            }
        }

        /// <summary>
        /// Wraps ReaderWriterLockSlim so a using block enters the lock and always releases it on
        /// exit.
        /// </summary>
        private sealed class ReadWriteLockSlim
        {
            private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

            public IDisposable ReadLock()
            {
                return new ReaderLock(_lock);
            }

            public IDisposable WriteLock()
            {
                return new WriterLock(_lock);
            }

            /// <summary>
            /// Enters the read lock on construction and leaves it in Dispose, so each instance must
            /// be disposed exactly once. ReaderWriterLockSlim defaults to no recursion, so calling
            /// another locked member of NetworkManager on the same thread while holding a lock
            /// throws LockRecursionException.
            /// </summary>
            private struct ReaderLock : IDisposable
            {
                private readonly ReaderWriterLockSlim _lock;

                public ReaderLock(ReaderWriterLockSlim lockSlim)
                {
                    _lock = lockSlim;
                    _lock.EnterReadLock();
                }

                public void Dispose()
                {
                    _lock.ExitReadLock();
                }
            }

            private struct WriterLock : IDisposable
            {
                private readonly ReaderWriterLockSlim _lock;

                public WriterLock(ReaderWriterLockSlim lockSlim)
                {
                    _lock = lockSlim;
                    _lock.EnterWriteLock();
                }

                public void Dispose()
                {
                    _lock.ExitWriteLock();
                }
            }
        }
    }
    
    /// <summary>
    /// Bound by property name from each entry under NetworkAdapterHardCodeConfig:Adapters; a
    /// missing Description stays an empty string instead of null.
    /// </summary>
    public class NetworkAdapterHardcodeConfig
    {
        public NetworkAdapterNewValue NewValues { get; set; }
        public string Description { get; set; } = string.Empty;
    }

    public class NetworkAdapterNewValue
    {
        /// <summary>
        /// Bandwidth stays 0 and Description empty when the configuration entry omits them.
        /// </summary>
        public long Bandwidth { get; set; } = 0;
        public string Description { get; set; } = string.Empty;
    }
}
