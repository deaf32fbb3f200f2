/*
 * Rewrites hosts file text so the first line starting with the private loopback address maps to a
 * new host name; text without such a line comes back unchanged.
 */
using System;

namespace LanroLia.NetworkManager.Network.Helpers
{
    internal static class EtcHostsHelper
    {
        public static string PrivateIPAddress = "127.0.1.1";

        public static string SetHostName(string etcHostFileContent, string hostName)
        {
            var lines = etcHostFileContent.Split('\n', StringSplitOptions.None);

            foreach (var line in lines)
            {
                if (line.StartsWith(PrivateIPAddress))
                {
                    var privateIPAddressWithHostName = PrivateIPAddress + '\t' + hostName;
                    etcHostFileContent = etcHostFileContent.Replace(line, privateIPAddressWithHostName);
                    break;
                }
            }

            return etcHostFileContent;
        }
    }
}
