using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LanroLia.Common.Security
{
    internal static class OpenSSLHelper
    {
        /// <summary>
        /// The first IPv4 address of an operational, non-loopback interface of this machine; null when there is none.
        /// </summary>
        public static string IPAddress => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();
    }
}
