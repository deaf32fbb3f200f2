/*
 * Exposes a fixed plugin name and an Id derived from it; the Id is the MD5 digest of the name read
 * as a Guid, so it stays the same across runs.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement
{
    /// <summary>
    /// InterfaceProvider information
    /// </summary>
    class InterfaceProviderPluginInfo
    {
        /// <summary>
        /// InterfaceProvider Id
        /// </summary>
        public static string Id = GetGuid(PluginKey).ToString();

        /// <summary>
        /// InterfaceProvider Name
        /// </summary>
        public static string Name = PluginKey;

        /// <summary>
        /// Being a const, it is already set when the earlier static initializers of Id and Name
        /// read it.
        /// </summary>
        private const string PluginKey = "InterfaceProviderPlugin";

        private static Guid GetGuid(string inputValue)
        {
            if (string.IsNullOrEmpty(inputValue))
            {
                // Empty input has nothing to hash, so a random Guid is returned instead.
                return Guid.NewGuid();
            }

            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.Default.GetBytes(inputValue);
                byte[] hash = md5.ComputeHash(inputBytes);

                // The 16-byte MD5 digest fills the Guid exactly.
                return new Guid(hash);
            }
        }
    }
}
