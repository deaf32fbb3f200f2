/*
 * Produces the 32-character hex name GetVerifiedName uses, from an MD5 of the string's UTF-8
 * bytes.
 */
using System;
using System.Security.Cryptography;

namespace LanroLia.Common.StorageAerospike.Utils
{
    public static class HashHelper
    {
        public static string ComputeHash(string s)
        {
            using var provider = MD5.Create();
            var bytes = System.Text.Encoding.UTF8.GetBytes(s);
            var hashBytes = provider.ComputeHash(bytes);
            // Guid reorders the first eight bytes, so this differs from plain MD5 hex.
            var uidAsGuid = new Guid(hashBytes);
            var resultHash = uidAsGuid.ToString("N");
            return resultHash;
        }
    }
}
