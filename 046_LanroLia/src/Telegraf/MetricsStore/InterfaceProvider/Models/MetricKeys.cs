/*
 * Gathers the string keys used to read and write metric JSON. They cover the top-level property
 * names, the names of fields and tags inside a metric, the plugin names that PluginTypeExtensions
 * maps to PluginType values, and the values of a metric's "name" property that select its
 * TelegrafMetricType. The plugin map is a default string dictionary, so plugin names must match in
 * case.
 */
namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

public static class MetricKeys
{
    public const string Metrics = "metrics";
    /// <summary>
    /// The value under this key becomes TelegrafMetric.Type. The plugin itself is taken from the
    /// plugin_name tag instead.
    /// </summary>
    public const string Name = "name";
    public const string Timestamp = "timestamp";
    public const string TagsMap = "tags";
    public const string FieldsMap = "fields";

    public static class Fields
    {
        public const string Name = "name";
        public const string Operation = "operation";
        public const string Timestamp = "timestamp";
        public const string Param = "param";
        public const string Message = "message";
        public const string ExitStatus = "exit_status";
        public const string HealthOk = "health_ok";
        public const string Running = "running";
    }

    public static class Plugins
    {
        public const string Cpu = "cpu";
        public const string Disk = "disk";
        public const string DiskIO = "diskio";
        public const string Mem = "mem";
        public const string Net = "net";
        public const string Procstat = "procstat";
        public const string Smart = "smart";

        /// <summary>
        /// Plugins from here down map to PluginType 1000 or above, so IsTelegrafPlugin returns
        /// false for them.
        /// </summary>
        public const string S3Service = "s3service";

        /// <summary>
        /// Mdadm is 2000, so it and the plugins after it satisfy IsEventsPlugin.
        /// </summary>
        public const string Mdadm = "mdadm";

        public const string Mdstat = "mdstat";

        public const string Timedatectl = "timedatectl";
    }

    public static class Tags
    {
        public const string Host = "host";
        /// <summary>
        /// TelegrafMetric.PluginName reads this tag, and GetTag throws KeyNotFoundException when it
        /// is absent.
        /// </summary>
        public const string PluginName = "plugin_name";
        public const string UtcOffset = "UTC_offset";
        public const string Id = "id";
        public const string Level = "level";
        public const string Source = "source";

        public const string Device = "device";

        public const string SystemdUnit = "systemd_unit";
    }

    public static class Types
    {
        public const string Unknown = "unknown";
        /// <summary>
        /// An incoming "log" therefore deserializes to TelegrafMetricType.Event.
        /// </summary>
        public const string Event = "log";
        public const string Metric = "metric";
    }
}
