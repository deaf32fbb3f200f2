/*
 * Saves each incoming metrics batch in three stages, always in this order: the processor manager,
 * the metrics store, then the resampler manager. All three receive the same Metrics collection, so
 * the store and the resampler see whatever changes the processors made. A failure in any stage
 * stops the stages after it and passes the exception on to the caller. Failures in the processors
 * and the resampler are logged before being rethrown.
 */
using NLog;
using LanroLia.Common;
using LanroLia.Common.Log;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Helpers;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.DataServices.Distributed;

[SuppressMessage("Major Bug", "S1854:Unused assignments should be removed", Justification = "_logger is actually used")]
internal sealed class MetricService : DataServiceBase, IMetricService
{
	private readonly IPlatform _platform;
	private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
	private readonly IMetricProcessorManager _metricProcessors;
	private readonly IMetricsStore _metricsStore;
	private readonly IMetricResamplerManager _metricResampler;
	/// <summary>
	/// Held only around AddSamples, so concurrent requests on this instance feed the resampler one
	/// at a time while processing and storing run unlocked.
	/// </summary>
	private readonly object _mutex = new();

	public MetricService(IPlatform platform, IMetricProcessorManager metricProcessors, IMetricsStore metricsStore,
		IMetricResamplerManager metricResampler)
	{
		_platform = platform;
		_metricProcessors = metricProcessors;
		_metricsStore = metricsStore;
		_metricResampler = metricResampler;
	}

	/// <summary>
	/// If processing throws, nothing is stored or resampled; if the store throws, resampling is
	/// skipped and that error is not logged here.
	/// </summary>
	public void SaveMetrics(SaveTelegrafMetricsRequest saveMetricsRequest)
	{
		try
		{
			_metricProcessors.ProcessMetrics(saveMetricsRequest.Metrics);
		}
		catch (Exception exc)
		{
			_logger.LogError(exc, "Failed to process metrics before saving.");
			// Rethrowing lets a caller such as the controller turn the failure into a 500 response
			// with the exception message.
			throw;
		}

		// The raw metrics are stored as the processors left them.
		_metricsStore.SaveMetrics(saveMetricsRequest.Metrics);

		lock (_mutex)
		{
			try
			{
				_metricResampler.AddSamples(saveMetricsRequest.Metrics);
			}
			catch (Exception exc)
			{
				_logger.LogError(exc, "Failed to resample metrics.");
				throw;
			}
		}
	}
}
