/*
 * Defines the connection validator modes, where 3 equals IgnoreBandwidth plus IgnoreDuplicates,
 * and the duplicate detector contract. That contract takes a target IP, a source adapter, a
 * request count, packet spacing and a response timeout, and returns an IpDuplicateStatistic.
 */
using LanroLia.Storage.Management.NetworkManagement.HA.Ping;
using LanroLia.Common.DTO.Appliance.Network;
using System;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    enum ConnectionValidatorType
    {
        AllAvailable = 0,
        IgnoreBandwidth = 1,
        IgnoreDuplicates = 2,
        IgnoreDuplicatesAndBandwidth = 3
    }

    interface IDuplicateDetector
    {
        IpDuplicateStatistic DetectDuplicate(string targetIp, string sourceAdapterName, int requestNumber, 
            TimeSpan intervalBetweenEachPacket, TimeSpan timeoutForResponse);
    }
}
