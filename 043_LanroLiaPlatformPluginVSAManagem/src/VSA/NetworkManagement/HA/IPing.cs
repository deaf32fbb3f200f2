/*
 * Contract for system ping calls that return PingStatistics. The shortest overload takes only a
 * target and a request count; the others add a source adapter, packet spacing and a response
 * timeout, and one of them also takes an MTU.
 */
using LanroLia.Storage.Management.NetworkManagement.HA.Ping;
using System;
using System.Net.NetworkInformation;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    interface IPing
    {
        PingStatistics SystemPing(string targetIp, int requestNumber);
        PingStatistics SystemPing(string targetIp, string sourceAdapterName, int requestNumber,
            TimeSpan intervalBetweenEachPacket, TimeSpan timeoutForResponse,
            int mtu);

        PingStatistics SystemPing(string targetIp, string sourceAdapterName, int requestNumber,
            TimeSpan intervalBetweenEachPacket, TimeSpan timeoutForResponse);
    }
}
