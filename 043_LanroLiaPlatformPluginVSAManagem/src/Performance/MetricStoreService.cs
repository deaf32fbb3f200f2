/*
 * Turns a named time period into an aligned metrics-store query, runs typed metric queries against
 * a lazily created HTTP metrics store, and pads results onto an even time grid. Create picks a
 * window length and sampling step for each period, rounds the current Unix time down to that step
 * and moves the start back by one step; QueryInterval gives that step in seconds. GetMetric builds
 * its query with Create or takes the caller's query, gets the shared cached store through Init,
 * and logs the query and the results. FillData reads the same query's timestamps and step to
 * insert empty records wherever the data has a gap.
 */
using NLog;

using MiveRel.MetricsStore.Performance.Client;
using MiveRel.MetricsStore.Performance.Client.Options;
using MiveRel.MetricsStore.Performance.Client.DTO;

using LanroLia.Common.Log;
using LanroLia.Utils;

using LanroLia.Performance.Client.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using System.Text.Json;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance
{
    internal class MetricStoreService : Singleton<MetricStoreService>
    {
        /// <summary>
        /// Stays null until Init succeeds once; after that every call reuses the same store.
        /// </summary>
        private IMetricsStore? _metricsStore;

        /// <summary>
        /// Builds an HTTP-typed store through the provider on first use and caches it. If the
        /// provider throws, the field stays null, the catch in GetMetric returns an empty list, and
        /// the next call tries again.
        /// </summary>
        private IMetricsStore Init()
        {
            if (_metricsStore is not null)
                return _metricsStore;

            _logger.Debug("MetricStoreService init");

            MetricsStoreOptions storeOptions = new MetricsStoreOptions { Type = MetricsStoreType.Http };

            _logger.Debug("MetricStoreService get provider");
            MetricsStoreProvider clientProvider = new MetricsStoreProvider(storeOptions);
            _logger.Debug("MetricStoreService get metric store");
            _metricsStore = clientProvider.GetMetricsStore();
            _logger.Debug("MetricStoreService dinish");


            return _metricsStore;
        }
        /// <summary>
        /// Builds the query with Create, so the window ends at the current time rounded down to the
        /// period's step. Any exception, including one from Init, is logged and becomes an empty
        /// list, so an empty result means either no data or a failure.
        /// </summary>
        public List<T> GetMetric<T>(DtoTimePeriod period) where T : DtoMetricBase
        {
            try
            {
                IMetricsStore metricsStore = Init();

                _logger.Debug("Metric Store query: starting");

                DtoMetricsQuery query = Create(period);

                _logger.Debug("Metric Store query: " + JsonSerializer.Serialize(query));

                // ToList runs inside the try, so errors raised while enumerating the results also
                // land in the catch.
                List<T> res = metricsStore.GetMetrics<T>(query).ToList();

                _logger.Debug($"Metric Store result: Count: {res.Count}");
                _logger.Debug("Metric Store result: " + JsonSerializer.Serialize(res));
                return res;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
                return new List<T>();
            }
        }
        /// <summary>
        /// Works like the period overload but sends the caller's query as given, without rounding
        /// or widening.
        /// </summary>
        public List<T> GetMetric<T>(DtoMetricsQuery query) where T : DtoMetricBase
        {
            try
            {
                IMetricsStore metricsStore = Init();
                _logger.Debug("Metric Store query: " + JsonSerializer.Serialize(query));
                List<T> res = metricsStore.GetMetrics<T>(query).ToList();
                _logger.Debug($"Metric Store result: Count: {res.Count}");
                _logger.Debug("Metric Store result: " + JsonSerializer.Serialize(res));
                return res;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
                return new List<T>();
            }
        }

        /// <summary>
        /// Each case rounds the current Unix second down to a multiple of its step, so repeated
        /// calls line up on the same buckets. Example for Hour at time 7265: 7265 - 7265 % 60 =
        /// 7260, From = 7260 - 3600 = 3660 and To = 7260, then the last step subtracts 60, giving
        /// From = 3600.
        /// </summary>
        public static DtoMetricsQuery Create(DtoTimePeriod period)
        {
            DtoMetricsQuery query;

            long currentTick = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            switch (period)
            {

                case DtoTimePeriod.FortyMinutes:
                    currentTick -= currentTick % 60;
                    query = new DtoMetricsQuery
                    {
                        OnlyCurrentValues = false,
                        TimestampFrom = currentTick - 2400,
                        TimestampTo = currentTick,
                        SamplingFactor = 1,
                        SamplingRange = EDataSamplingRange.Minute
                    };
                    break;

                case DtoTimePeriod.Hour:
                    currentTick -= currentTick % 60;
                    query = new DtoMetricsQuery
                    {
                        OnlyCurrentValues = false,
                        TimestampFrom = currentTick - 3600,
                        TimestampTo = currentTick,
                        SamplingFactor = 1,
                        SamplingRange = EDataSamplingRange.Minute
                    };
                    break;

                case DtoTimePeriod.Day:
                    // Day samples every 10 minutes (a factor of 10 on Minute), so it rounds to 600
                    // seconds, which is its step.
                    currentTick -= currentTick % 600;
                    query = new DtoMetricsQuery
                    {
                        OnlyCurrentValues = false,
                        TimestampFrom = currentTick - 86400,
                        TimestampTo = currentTick,
                        SamplingFactor = 10,
                        SamplingRange = EDataSamplingRange.Minute
                    };
                    break;

                case DtoTimePeriod.Week:
                    currentTick -= currentTick % 3600;
                    query = new DtoMetricsQuery
                    {
                        OnlyCurrentValues = false,
                        TimestampFrom = currentTick - 604800,
                        TimestampTo = currentTick,
                        SamplingFactor = 1,
                        SamplingRange = EDataSamplingRange.Hour
                    };
                    break;
                case DtoTimePeriod.Month:
                    // Month uses 6-hour steps (6 × 3600 = 21600), matching this rounding; Year
                    // likewise uses 24-hour steps, matching 86400.
                    currentTick -= currentTick % 21600;
                    query = new DtoMetricsQuery
                    {
                        OnlyCurrentValues = false,
                        TimestampFrom = currentTick - 2592000,
                        TimestampTo = currentTick,
                        SamplingFactor = 6,
                        SamplingRange = EDataSamplingRange.Hour
                    };
                    break;

                case DtoTimePeriod.Year:
                    currentTick -= currentTick % 86400;
                    query = new DtoMetricsQuery
                    {
                        OnlyCurrentValues = false,
                        TimestampFrom = currentTick - 31536000,
                        TimestampTo = currentTick,
                        SamplingFactor = 24,
                        SamplingRange = EDataSamplingRange.Hour
                    };
                    break;

                // Real and any unlisted value ask only for current values over the last 300
                // seconds, with no rounding. SamplintToSecond has no case for Real, so its step is
                // 0 and the line that moves the start back leaves From unchanged.
                case DtoTimePeriod.Real:
                default:

                    query = new DtoMetricsQuery
                    {
                        OnlyCurrentValues = true,
                        TimestampFrom = currentTick - 300,
                        TimestampTo = currentTick,
                        SamplingFactor = 1,
                        SamplingRange = EDataSamplingRange.Real
                    };
                    break;
            }

            // Moves the start back by one step, so the window takes in one sample before the
            // nominal period; FillData and TimeRange add that step back to get the nominal start.
            query.TimestampFrom -= QueryInterval(query);

            return query;
        }
        /// <summary>
        /// Pads the result in place so that every step from the nominal start through To has a
        /// record, with null values wherever the store returned nothing, then sorts the records by
        /// time.
        /// </summary>
        public void FillData(DtoNodePerformance data, DtoMetricsQuery query)
        {
            // Current-value queries need no grid; returning here also keeps the loop below from
            // running with Real's step of 0.
            if (query.OnlyCurrentValues)
                return;

            if (data is null || data.Data is null || data.Data.Count == 0)
            {
                _logger.Error("Performence is null");
                return;
            }

            // Gap records get as many null slots as the first record has values; if the first
            // record's Data is null, they get zero slots.
            int count = data.Data.First().Data?.Count() ?? 0;

            List<DateTime> times = data.Data.Select(d => d.TimeStampUtc).ToList();

            var interval = QueryInterval(query);

            DateTime start = DateTimeHelper.ParseUnixTimeSeconds(query.TimestampFrom);
            DateTime end = DateTimeHelper.ParseUnixTimeSeconds(query.TimestampTo);

            // Starts at From + step, which is the nominal start before Create widened it. In the
            // Hour example, From = 3600 and To = 7260 give slots 3660, 3720 … 7260, 61 in all.
            start = start.AddSeconds(interval);

            while (start <= end)
            {
                // The match must be exact: a timestamp the store returned off the grid does not
                // count, so the grid slot next to it still gets a null record.
                if (!times.Contains(start))
                {
                    DtoPerformanceRecord record = new DtoPerformanceRecord { TimeStampUtc = start, Data = new double?[count] };
                    for (int i = 0; i < count; i++)
                    {
                        record.Data[i] = null;
                    }

                    data.Data.Add(record);
                }

                start = start.AddSeconds(interval);
            }

            // Gap records were appended at the end, so this sort puts everything back in time
            // order.
            data.Data = data.Data.OrderBy(d => d.TimeStampUtc).ToList();

            data.TimeRange.StartTimeUtc = DateTimeHelper.ParseUnixTimeSeconds(query.TimestampFrom + interval);
            data.TimeRange.LastTimeUtc = DateTimeHelper.ParseUnixTimeSeconds(query.TimestampTo);
        }

        /// <summary>
        /// Converts a sampling range to seconds; Month counts as 30 days, and None, Real or any
        /// other value gives 0.
        /// </summary>
        private static int SamplintToSecond(EDataSamplingRange range)
        {
            switch (range)
            {
                case EDataSamplingRange.Minute:
                    return 60;

                case EDataSamplingRange.Hour:
                    return 60 * 60;

                case EDataSamplingRange.Day:
                    return 60 * 60 * 24;

                case EDataSamplingRange.Month:
                    return 60 * 60 * 24 * 30;

                default:
                case EDataSamplingRange.None:
                    return 0;
            }
        }

        /// <summary>
        /// Step length in seconds is factor times range, e.g. Day's 10 × 60 = 600.
        /// </summary>
        private static long QueryInterval(DtoMetricsQuery query) => query.SamplingFactor * SamplintToSecond(query.SamplingRange);

        private ILogger _logger = PlatformLogManager.GetDefaultLogger();
    }
}
