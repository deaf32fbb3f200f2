/*
 * Declares three SystemPing overloads, each taking a target IP and request count and returning
 * PingStatistics; the longer two add a source adapter name, packet interval and response timeout,
 * and one adds an MTU.
 */
using System;

namespace LanroLia.Storage.Management.NetworkManagement.HA.Ping
{
    public interface IPing { 
        PingStatistics SystemPing(string targetIp, int requestNumber);

        PingStatistics SystemPing(string targetIp, string sourceAdapterName, int requestNumber,
            TimeSpan intervalBetweenEachPacket, TimeSpan timeoutForResponse, int mtu);

        PingStatistics SystemPing(string targetIp, string sourceAdapterName, int requestNumber,
            TimeSpan intervalBetweenEachPacket, TimeSpan timeoutForResponse);
    }
}
