/*
 * Configuration key paths, each built by joining names with colons under one root; for example,
 * WebHostKeys.IpAddress resolves to TelegrafMetricsStoreInterfaceProvider:WebHost:IpAddress.
 */
namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Helpers;

static internal class Config
{
	public const string Root = "TelegrafMetricsStoreInterfaceProvider";

	public static class Sections
	{
		public const string WebHost = $"{Root}:WebHost";
		public const string PerformanceStore = $"{Root}:PerformanceStore";
		public const string MetricIdGenerator = $"{Root}:MetricIdGenerator";
		/// <summary>
		/// The constant's value names the MetricResampler section, not MetricDownsampler.
		/// </summary>
		public const string MetricDownsampler = $"{Root}:MetricResampler";

		public static class WebHostKeys
		{
			public const string IpAddress = $"{WebHost}:IpAddress";
		}
	}
}
