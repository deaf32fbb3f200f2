/*
 * Derives a Guid from the MD5 hash of a string, so equal strings give equal Guids; null or empty
 * input instead gets a new random Guid.
 */
using System.Security.Cryptography;
using System.Text;

namespace LanroLia.Utils;

public static class GuidHelper
{
    public static Guid GetGuid(string inputValue)
    {
        if (string.IsNullOrEmpty(inputValue))
            return Guid.NewGuid();
        using (var md5 = MD5.Create())
        {
            var bytes = md5.ComputeHash(Encoding.Default.GetBytes(inputValue));
            return new Guid(bytes);
        }
    }
}
