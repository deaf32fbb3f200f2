/*
 * Maps a string to a Guid: non-empty input always gives the same Guid, built from its 16-byte MD5
 * hash, while null or empty input gets a random one.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LanroLia.Library.Utils
{
    public static class GuidHelper
    {
        public static Guid GetGuid(string inputValue)
        {
            if (string.IsNullOrEmpty(inputValue))
            {
                return Guid.NewGuid();
            }

            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.Default.GetBytes(inputValue));
                return new Guid(hash);
            }
        }
    }
}
