using System.Runtime.CompilerServices;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

/// <summary>
/// Describes the source of the metrics.
/// </summary>
public enum PluginType
{
    /// <summary>
    /// Unknown or unsupported plugin type.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// CPU usage data.
    /// </summary>
    Cpu = 1,

    /// <summary>
    /// Disk space data.
    /// </summary>
    Disk = 2,

    /// <summary>
    /// Disk IO data.
    /// </summary>
    DiskIO = 3,

    /// <summary>
    /// Memory usage data.
    /// </summary>
    Mem = 4,

    /// <summary>
    /// Network usage data.
    /// </summary>
    Net = 5,

    /// <summary>
    /// Process status data gathered directly from the OS.
    /// </summary>
    Procstat = 6,

    /// <summary>
    /// Data of the SMART self-diagnostics and state.
    /// </summary>
    Smart = 7,

    /// <summary>
    /// S3 service data. First plugin of the MiveRel-specific metrics range.
    /// The plugins with the numbers in this range are specific to MiveRel, but are developed separately from Telegraf.
    /// </summary>
    S3Service = 1000,

    /// <summary>
    /// Data of the mdadm events. First plugin of the MiveRel-specific events range.
    /// The plugins with the numbers in this range are specific to MiveRel, but are developed separately from Telegraf.
    /// </summary>
    Mdadm = 2000,

    /// <summary>
    /// Data of the timedatectl output.
    /// </summary>
    Timedatectl,

    /// <summary>
    /// Data of the /proc/mdstat file.
    /// </summary>
    Mdstat,
}

/// <summary>
/// Contains an additional methods for <see cref="PluginType"/> enum.
/// </summary>
public static class PluginTypeExtensions
{
    /// <summary>
    /// The name to type map.
    /// </summary>
    private static readonly Dictionary<string, PluginType> NameTypeMap = GetPluginNameTypeMap();

    /// <summary>
    /// The type to name map.
    /// </summary>
    private static readonly Dictionary<PluginType, string> TypeNameMap = NameTypeMap.ToDictionary(k => k.Value, v => v.Key);

    /// <summary>
    /// Indicates whether the plugin is a <b>Telegraf</b> plugin (its number is less than 1000.
    /// </summary>
    /// <param name="plugin">
    /// A <see cref="PluginType"/> value.
    /// </param>
    /// <returns>
    /// <b>true</b>, if the plugin is a Telegraf type plugin; otherwise <b>false</b>.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsTelegrafPlugin(this PluginType plugin)
    {
        // Telegraf plugins occupy 1..999; S3Service at 1000 starts the separate metrics range, so
        // it is excluded here.
        return plugin > PluginType.Unknown && plugin < PluginType.S3Service;
    }

    /// <summary>
    /// Indicates whether the plugin is a metrics-only plugin (its number is greater than 0 and less than 2000).
    /// </summary>
    /// <param name="plugin">
    /// A <see cref="PluginType"/> value.
    /// </param>
    /// <returns>
    /// <b>true</b>, if the plugin is a metrics-only plugin; otherwise <b>false</b>.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsMetricsPlugin(this PluginType plugin)
    {
        // Metrics plugins cover both the Telegraf range and the 1000..1999 range; Mdadm at 2000
        // opens the events range.
        return plugin > PluginType.Unknown && plugin < PluginType.Mdadm;
    }

    /// <summary>
    /// Indicates whether the plugin is an events-only plugin (its number is greater or equal to 2000).
    /// </summary>
    /// <param name="plugin">
    /// A <see cref="PluginType"/> value.
    /// </param>
    /// <returns>
    /// <b>true</b>, if the plugin is an events-only plugin; otherwise <b>false</b>.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsEventsPlugin(this PluginType plugin)
    {
        // Timedatectl and Mdstat take 2001 and 2002 implicitly after Mdadm, so they count as
        // events plugins too; any member added after Mdstat would as well.
        return plugin >= PluginType.Mdadm;
    }

    /// <summary>
    /// Converts the value of the specified <see cref="PluginType"/> to its downcased equivalent
    /// <see cref="String"/> representation.
    /// </summary>
    /// <param name="plugin">
    /// A <see cref="PluginType"/> object.
    /// </param>
    /// <returns>
    /// A <see cref="String"/> representation of <c>plugin</c>.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string ToPluginNameString(this PluginType plugin)
    {
        // Names come from the map, not from the enum name, so DiskIO yields "diskio" rather than
        // "DiskIO".
        return GetPluginName(plugin);
    }

    /// <summary>
    /// Gets the <see cref="PluginType"/> by its name.
    /// </summary>
    /// <param name="name">
    /// The name of the telegraf plugin.
    /// </param>
    /// <returns>
    /// A <see cref="PluginType"/> value.
    /// </returns>
    public static PluginType GetPluginType(string name)
    {
        // Lookup is case-sensitive with the default comparer, so "CPU" maps to Unknown. A null
        // name throws ArgumentNullException from the dictionary.
        return NameTypeMap.TryGetValue(name, out var type) ? type : PluginType.Unknown;
    }

    /// <summary>
    /// Gets the plugin name.
    /// </summary>
    /// <param name="plugin">
    /// A <see cref="PluginType"/> value.
    /// </param>
    /// <returns>
    /// The name of the telegraf plugin.
    /// </returns>
    public static string GetPluginName(PluginType plugin)
    {
        // Types absent from the map, such as Unknown or an undefined numeric value, fall back to
        // the enum's ToString, e.g. "Unknown" or "42".
        return TypeNameMap.TryGetValue(plugin, out string name) ? name : plugin.ToString();
    }

    /// <summary>
    /// Gets the mapping dictionary of metric names to <see cref="PluginType"/> values.
    /// </summary>
    /// <returns>
    /// The mapping dictionary of metric names to <see cref="PluginType"/> values.
    /// </returns>
    public static Dictionary<string, PluginType> GetPluginNameTypeMap()
    {
        // Each name and each type must appear once: a repeated type would make the reverse
        // ToDictionary throw while the static maps initialise, failing every use of this class.
        return new Dictionary<string, PluginType>
        {
            [MetricKeys.Plugins.Cpu] = PluginType.Cpu,
            [MetricKeys.Plugins.Disk] = PluginType.Disk,
            [MetricKeys.Plugins.DiskIO] = PluginType.DiskIO,
            [MetricKeys.Plugins.Mem] = PluginType.Mem,
            [MetricKeys.Plugins.Net] = PluginType.Net,
            [MetricKeys.Plugins.Procstat] = PluginType.Procstat,
            [MetricKeys.Plugins.Smart] = PluginType.Smart,
            [MetricKeys.Plugins.S3Service] = PluginType.S3Service,
            [MetricKeys.Plugins.Mdadm] = PluginType.Mdadm,
            [MetricKeys.Plugins.Timedatectl] = PluginType.Timedatectl,
            [MetricKeys.Plugins.Mdstat] = PluginType.Mdstat,
        };
    }
}
