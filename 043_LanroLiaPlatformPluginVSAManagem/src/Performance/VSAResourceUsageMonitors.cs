/*
 * Defines four sealed monitors that override QueryData and Logger from VSAResourceUsageMonitor.
 * Each one differs only in the fixed resource group name it passes to the shared
 * PerformanceManager singleton: cpu, memory, network or disk. hostId and the query are forwarded
 * unchanged, and the manager's result is returned as is, including null when the service sends
 * nothing. Each monitor also gets its own NLog class logger, so log entries show which resource
 * was queried.
 */
using NLog;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Platform.Plugin.VSAManagement.Performance.DtoModels;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance
{
    internal sealed class CpuResourceMonitor : VSAResourceUsageMonitor
    {
        protected override DtoNodePerformance QueryData(string hostId, DtoPerformanceDataQuery query)
        {
            return PerformanceManager.Instance.GetResourceStatistic(hostId, "cpu", query);
        }

        protected override ILogger Logger { get; } = LogManager.GetCurrentClassLogger();
    }

    internal sealed class MemoryResourceMonitor : VSAResourceUsageMonitor
    {
        protected override DtoNodePerformance QueryData(string hostId, DtoPerformanceDataQuery query)
        {
            return PerformanceManager.Instance.GetResourceStatistic(hostId, "memory", query);
        }

        protected override ILogger Logger { get; } = LogManager.GetCurrentClassLogger();
    }

    internal sealed class NetworkResourceMonitor : VSAResourceUsageMonitor
    {
        protected override DtoNodePerformance QueryData(string hostId, DtoPerformanceDataQuery query)
        {
            return PerformanceManager.Instance.GetResourceStatistic(hostId, "network", query);
        }

        protected override ILogger Logger { get; } = LogManager.GetCurrentClassLogger();
    }

    internal sealed class StorageResourceMonitor : VSAResourceUsageMonitor
    {
        protected override DtoNodePerformance QueryData(string hostId, DtoPerformanceDataQuery query)
        {
            // The storage monitor asks the service for the group named disk, not storage.
            return PerformanceManager.Instance.GetResourceStatistic(hostId, "disk", query);
        }

        protected override ILogger Logger { get; } = LogManager.GetCurrentClassLogger();
    }
}
