/*
 * Supplies placeholder resource statistics for a cluster node. GetClusterResourceStatistic returns
 * no data. The private helpers split a time window into sampling intervals, where
 * GetNextSamplingRange gives each interval's end for BuildSamplingRanges, and produce random
 * sample values per resource group. SamplingRange, SamplingRateRangeInfo and StorageApplianceData
 * are plain data holders.
 */
using System;
using System.Collections.Generic;
using ApplianceProvider;
using LanroLia.Common.DTO.Tools;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Performance;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Library.Utils;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Helpers.Performance;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Performance.DTO;
using ApplianceSettingsProvider;
using AutoMapper;
using LanroLia.Common;
using LanroLia.Common.ActionResult;
using LanroLia.Common.Appliance;
using LanroLia.Common.Command;
using LanroLia.Common.Configuration;
using LanroLia.Common.Data.Model;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.Logger;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Statistics;
using LanroLia.Platform.Plugin.VSAManagement.DTO.DTO.StatCounters;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Nodes;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Nodes.Monitoring;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Routes;
using LanroLia.Common.DTO.Requests.InterfaceProvider.Rest.VSAManagement;
using LanroLia.Library.Utils.TimeParser;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Filters;
using LanroLia.Utils;
using ClusterMonitoringThreshold = LanroLia.Platform.Plugin.VSAManagement.DTO.Nodes.ClusterMonitoringThreshold;
using PcsErrorTypes = LanroLia.Platform.InterfaceProvider.VSAManagement.Common.PcsErrorTypes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;

public static class StubResourceStatisticMonitor
{
    

    /// <summary>
    /// Returns null for every host, group and query.
    /// </summary>
    public static NodePerformance GetClusterResourceStatistic(string hostId, string resourceGroup, PerformanceDataQuery query)
    {
        return null;
    }

    /// <summary>
    /// Both bounds are cut down to the whole minute, and the window is then stepped in full
    /// sampling units. For example, with from 10:00:30, to 12:30:45 and one hour: 10:00–11:00 and
    /// 11:00–12:00 are added. 13:00 passes 12:30, so the loop stops, and the tail range 12:00 plus
    /// one tick to 12:30 is appended. The rebuilt DateTimes have Kind Unspecified.
    /// </summary>
    private static List<SamplingRateRangeInfo> BuildSamplingRanges(DateTime fromUtc, DateTime toUtc, SamplingRange samplingRange)
    {
        var result = new List<SamplingRateRangeInfo>();

        // all dates MUST BE with 0 as seconds
        fromUtc = new DateTime(fromUtc.Year, fromUtc.Month, fromUtc.Day, fromUtc.Hour, fromUtc.Minute, 0);
        toUtc = new DateTime(toUtc.Year, toUtc.Month, toUtc.Day, toUtc.Hour, toUtc.Minute, 0);

        for (var fromTicks = fromUtc.Ticks; fromTicks < toUtc.Ticks;)
        {
            var toTicks = GetNextSamplingRange(fromTicks, samplingRange);

            // A step that would go past toUtc is dropped, so every full range lies inside the
            // window.
            if (toTicks > toUtc.Ticks)
                break;

            result.Add(new SamplingRateRangeInfo(new DateTime(fromTicks), new DateTime(toTicks)));

            fromTicks = toTicks;
        }

        // Starting one tick after the last full range keeps the tail from sharing its start
        // instant with that range. If from is not before to, only one range, fromUtc to toUtc, is
        // returned.
        result.Add(new SamplingRateRangeInfo(result.Count > 0 ? result[result.Count - 1].ToUtc.AddTicks(1) : fromUtc, toUtc));

        return result;
    }

    /// <summary>
    /// Steps by RangeFactor units of the chosen calendar field. AddMonths clamps the day, so Jan 31
    /// plus one month gives the last day of February. An unlisted Range returns the input ticks
    /// unchanged.
    /// </summary>
    private static long GetNextSamplingRange(long fromTicks, SamplingRange samplingRange)
    {
        switch (samplingRange.Range)
        {
            case EDataSamplingRange.SamplingDay:
                return new DateTime(fromTicks).AddDays(samplingRange.RangeFactor).Ticks;
            case EDataSamplingRange.SamplingHour:
                return new DateTime(fromTicks).AddHours(samplingRange.RangeFactor).Ticks;
            case EDataSamplingRange.SamplingMinute:
                return new DateTime(fromTicks).AddMinutes(samplingRange.RangeFactor).Ticks;
            case EDataSamplingRange.SamplingMonth:
                return new DateTime(fromTicks).AddMonths(samplingRange.RangeFactor).Ticks;
            case EDataSamplingRange.SamplingSecond:
                return new DateTime(fromTicks).AddSeconds(samplingRange.RangeFactor).Ticks;
            default:
                return fromTicks;
        }
    }

    /// <summary>
    /// The value depends on the resource group, and for "disk" also on the header name. Any other
    /// pair falls through to the default.
    /// </summary>
    private static double GetRandomValue(string resourceGroup, string headerName)
    {
        if (resourceGroup == "memory")
        {
            return StubDataGenerator.GenerateNumber<double>(10737418240m, 16106127360m, 15032385536m, 10);
        }
        else if (resourceGroup == "cpu")
        {
            return StubDataGenerator.GenerateNumber<double>(10, 70, 40, 75);
        }
        else if (resourceGroup == "disk")
        {
            if (headerName == "read_bytes" || headerName == "write_bytes")
            {
                return StubDataGenerator.GenerateNumber<double>(30000000, 300000000, 150000000, 70);
            }
        }
        // Reached for "disk" only when the header was not a bytes header.
        if (resourceGroup == "disk")
        {
            if (headerName == "read_iops" || headerName == "write_iops")
            {
                return StubDataGenerator.GenerateNumber<double>(1500, 1700, 1600, 6);
            }
        }
        // Gives 0.0 for groups and headers that match no branch above.
        return default;
    }


}

/// <summary>
/// A sampling unit and how many of that unit make one interval. The RangeFactor initializer of 1 is
/// always replaced by the constructor argument.
/// </summary>
public class SamplingRange
{
    public EDataSamplingRange Range;
    public int RangeFactor = 1;

    public SamplingRange(EDataSamplingRange range, int rangeFactor)
    {
        Range = range;
        RangeFactor = rangeFactor;
    }
}

/// <summary>
/// Interval bounds produced by BuildSamplingRanges. Despite the Utc names, their DateTime Kind is
/// Unspecified.
/// </summary>
public class SamplingRateRangeInfo
{
    public DateTime FromUtc;
    public DateTime ToUtc;

    public SamplingRateRangeInfo(DateTime fromUtc, DateTime toUtc)
    {
        FromUtc = fromUtc;
        ToUtc = toUtc;
    }
}

public class StorageApplianceData
{
    public long CapacityInBytes { get; set; }
    public int PoolsCount { get; set; }
    public int VolumesCount { get; set; }
}
