/*
 * Carries a batch of 1 to 10000 metrics and splits it by type into events and performance metrics.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using LanroLia.Common.Data.Model;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

public sealed class SaveTelegrafMetricsRequest : ModelBase
{
    [Required]
    [MinLength(1)]
    [MaxLength(10000)]
    [DataMember(Name = MetricKeys.Metrics)]
    public List<TelegrafMetric> Metrics { get; set; }

    public IEnumerable<TelegrafMetric> GetEvents()
    {
        // Lazy, so each enumeration rescans Metrics. Unknown-type metrics come out of neither
        // filter.
        return Metrics.Where(i => i.Type == TelegrafMetricType.Event);
    }

    public IEnumerable<TelegrafMetric> GetPerfMetrics()
    {
        return Metrics.Where(i => i.Type == TelegrafMetricType.PerfMetric);
    }
}
