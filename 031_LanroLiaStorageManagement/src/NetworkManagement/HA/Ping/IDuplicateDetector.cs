/*
 * Public detector for duplicate IP addresses.
 */
using System;

namespace LanroLia.Storage.Management.NetworkManagement.HA.Ping
{
    public interface IDuplicateDetector
    {
        /// <summary>
        /// Takes a target IP, a source adapter, a request count, the spacing between packets and a
        /// response timeout.
        /// </summary>
        IpDuplicateStatistic DetectDuplicate(string targetIp, string sourceAdapterName, int requestNumber,
            TimeSpan intervalBetweenEachPacket, TimeSpan timeoutForResponse);
    }
}
