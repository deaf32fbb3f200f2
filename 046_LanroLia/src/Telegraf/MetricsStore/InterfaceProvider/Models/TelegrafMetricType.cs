using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

/// <summary>
/// The types of the metrics that <b>Telegraf</b> may write. The value is taken from the "name" field of the metric's
/// JSON object.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum TelegrafMetricType
{
    /// <summary>
    /// The type is unknown or unsupported.
    /// </summary>
    [EnumMember(Value = MetricKeys.Types.Unknown)]
    Unknown = 0,

    /// <summary>
    /// The object is a log record (event).
    /// </summary>
    [EnumMember(Value = MetricKeys.Types.Event)]
    Event,

    /// <summary>
    /// The object is a performance metric.
    /// </summary>
    [EnumMember(Value = MetricKeys.Types.Metric)]
    PerfMetric,
}
