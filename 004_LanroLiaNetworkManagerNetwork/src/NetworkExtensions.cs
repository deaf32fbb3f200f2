/*
 * Formats a PhysicalAddress as colon-joined two-digit uppercase hex bytes, such as 00:1A:2B, and
 * maps a null address to null.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace LanroLia.NetworkManager.Network
{
    public static class NetworkExtensions
    {
        public static string ToMacAddressString(this PhysicalAddress address)
        {
            if (address == null)
                return null;

            return string.Join(":", address.GetAddressBytes().Select(i => i.ToString("X2")));
        }
    }
}
