/*
 * Translates .NET interface status and unicast address objects into this library's
 * NetworkAdapterStatus and UnicastAddressInfo types.
 */
using System.Net.NetworkInformation;

namespace LanroLia.NetworkManager.Network.Mapper
{
    public static class NetworkMapper
    {
        public static NetworkAdapterStatus Convert(OperationalStatus status)
        {
            switch (status)
            {
                case OperationalStatus.Up: return NetworkAdapterStatus.Up;
                case OperationalStatus.Down: return NetworkAdapterStatus.Down;
            }

            // Any status other than Up or Down, such as Testing or Dormant, maps to Unknown.
            return NetworkAdapterStatus.Unknown;
        }

        /// <summary>
        /// Copies address, IPv4 mask and prefix length straight across without validation.
        /// </summary>
        public static UnicastAddressInfo Convert(UnicastIPAddressInformation unicastAddress)
        {
            return new UnicastAddressInfo
            {
                Address = unicastAddress.Address,
                SubnetMask = unicastAddress.IPv4Mask,
                PrefixLength = unicastAddress.PrefixLength
            };
        }
    }
}
