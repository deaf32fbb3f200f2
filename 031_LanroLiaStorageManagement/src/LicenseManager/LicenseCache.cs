/*
 * Holds one LicenseServiceInfo in a static in-memory cache under a fixed key; each Set replaces
 * the previous entry, which Get returns until it expires.
 */
using System;
using Microsoft.Extensions.Caching.Memory;
using NLog;

namespace LanroLia.Storage.Management.LicenseManager {
    internal static class LicenseCache {
        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        private static readonly string LicenseInfoKey = "LicenseInfoKey";
        private const int _cacheIntervalSecond = 60 * 60 * 24;

        private static MemoryCache store = new MemoryCache(new MemoryCacheOptions());

        public static LicenseServiceInfo Get() {
            _logger.Warn("Get data from cache");

            bool isSuccess = store.TryGetValue((LicenseInfoKey), out LicenseServiceInfo result);
            // Null comes back both for a missing or expired entry and for a stored null; the log
            // shows which case occurred.
            if (!isSuccess || result == null) {
                _logger.Warn($"Get data failed: [success: {isSuccess}, data is null: {result == null}]");
                return null;
            }

            return result;
        }

        /// <summary>
        /// The interval is in seconds, so the default of 86400 expires the entry one day after this
        /// call.
        /// </summary>
        public static void Set(LicenseServiceInfo licenseInfo, int interval = 60 * 60 * 24) {
            store.Set(LicenseInfoKey, licenseInfo, TimeSpan.FromSeconds(interval));
        }
    }
}
