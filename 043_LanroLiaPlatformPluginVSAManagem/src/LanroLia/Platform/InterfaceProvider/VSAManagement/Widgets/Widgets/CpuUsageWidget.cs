/*
 * Reports this host's processor load as a widget. The hardware info gives the clock speed in MHz
 * as the total, and the busy share computed from /proc/stat turns it into used and free MHz. The
 * busy share comes from counter deltas kept in two fields between refreshes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSA.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation.ResourceUsage;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.Widgets
{
    /// <summary>
    ///     Processor of this host in MHz (all cores); the share in use is the busy time in /proc/stat since the
    ///     previous refresh (since boot on the first one).
    /// </summary>
    public sealed class CpuUsageWidget : Widget
    {
        private const string ProcStatPath = "/proc/stat";
        private ulong _lastIdle;
        private ulong _lastTotal;

        public CpuUsageWidget(WidgetContainer container, IInfrastructureService infrastructureService)
            : base(container, infrastructureService)
        {
        }

        public override string Name => WidgetConstants.CpuUsage;

        protected override Task<DtoWidgetData> GetDtoWidgetDataAsync()
        {
            decimal total = InfrastructureService.GetHardwareInfo().Processor.CurrentSpeed;
            decimal used = Math.Round(total * GetBusyShare(), 2);
            var source = new DtoResourceSource
            {
                Name = InfrastructureService.LocalStorageAppliance.HostName,
                Used = used,
                Free = total - used,
                Total = total
            };
            return Task.FromResult<DtoWidgetData>(new DtoResourceUsageWidgetData { Sources = new[] { source }, TotalUsed = source.Used });
        }

        private decimal GetBusyShare()
        {
            // First line: "cpu user nice system idle iowait irq softirq steal ..."
            var ticks = File.ReadLines(ProcStatPath).First()
                .Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(ulong.Parse).ToArray();
            // Idle counts the idle column plus iowait when that column is present, so time spent
            // waiting on I/O is not counted as busy.
            ulong idle = ticks[3] + (ticks.Length > 4 ? ticks[4] : 0);
            ulong all = ticks.Aggregate(0UL, (sum, t) => sum + t);
            ulong idleDelta = idle - _lastIdle, totalDelta = all - _lastTotal;
            _lastIdle = idle;
            _lastTotal = all;
            // Example: previous idle 1000 and total 4000, now 1300 and 5000. That gives 300 idle
            // out of 1000 ticks and a busy share of 0.7, so at 2400 MHz the used value is 1680.00.
            // Equal totals return 0 instead of dividing by zero.
            return totalDelta == 0 ? 0 : 1 - (decimal)idleDelta / totalDelta;
        }
    }
}
