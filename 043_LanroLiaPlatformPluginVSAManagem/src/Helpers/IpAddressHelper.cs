/*
 * Checks that a string is a dotted IPv4 address of exactly four parts.
 */
using System.Linq;

namespace LanroLia.Platform.Plugin.VSAManagement.Helpers
{
    public static class IpAddressHelper
    {
        public static bool ValidateIPv4(string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            var splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            return splitValues.All(r => byte.TryParse(r, out byte tempForParsing));
        }
    }
}
