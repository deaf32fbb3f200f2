/*
 * Wraps an Aerospike connection to write metric records and read them back as typed DTOs.
 * Construction logs the settings, connects, ensures the timestamp and tags secondary indexes on
 * the configured set and registers the mapper's type maps. The _client, _settings and _mapper it
 * sets up are shared by every later call. Writes go either to the base set under a lock or to a
 * per-table set "{Set}.{TableName}". Reads run a range query on timestamp and keep records whose
 * tags map holds the metric type's name, so a table's indexes must exist before GetMetrics runs on
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Aerospike.Client;
using LanroLia.Common.Log;
using LanroLia.Performance.Client.DTO;
using LanroLia.Utils;
using Str = LanroLia.Performance.Client.Messages.Error;

namespace LanroLia.Performance.Client
{
    /// <summary>
    ///     Client to <see cref="Client"/> for saving and getting metrics
    /// </summary>
    public sealed class PerformanceClient : IPerformanceClient
    {
        #region Constants

        /// <summary>
        /// Tag values that mark a record's metric kind; s_supportedMetricTypes pairs each with its
        /// DTO type, and the read query matches them against the tags map.
        /// </summary>
        private const string DiskMetricNameValue = "disk";
        private const string DiskIOMetricNameValue = "diskio";
        private const string CpuMetricNameValue = "cpu";
        private const string MemoryMetricNameValue = "mem";
        private const string NetworkMetricNameValue = "net";
        private const string ProcstatMetricNameValue = "procstat";
        private const string SmartMetricNameValue = "smart";

        #endregion

        #region Fields

        private readonly NLog.ILogger _logger;        
        /// <summary>
        /// Null until Initialize connects; every save, read and index call goes through it.
        /// </summary>
        private AerospikeClient? _client;
        private DtoPerformanceClientSettings _settings = null!;
        /// <summary>
        /// Only the list-based SaveMetrics takes this lock; the request-based overload and reads do
        /// not.
        /// </summary>
        private object _syncObj = new();
        /// <summary>
        /// CreateMappers replaces this with a fresh instance that registers the maps that bin names
        /// and record conversion depend on.
        /// </summary>
        private AerospikeMapper _mapper = new();

        #endregion

        #region Constructor

        public PerformanceClient(DtoPerformanceClientSettings clientSettings)
        {
            // The logger is set before Initialize because Initialize logs each setting.
            _logger = PlatformLogManager.GetDefaultLogger();
            Initialize(clientSettings);
        }

        #endregion

        #region Initialize
        /// <summary>
        /// The steps run in a fixed order. Settings are stored first because index creation and
        /// write policies read _settings, the client must exist before indexes are checked, and the
        /// mappers come last. Any failure, such as a refused connection or an index error, is
        /// rethrown as InvalidOperationException with the original as its inner exception.
        /// </summary>
        private void Initialize(DtoPerformanceClientSettings clientSettings)
        {
            try
            {
                this._logger.Info("Initialize: started");
                this._logger.Info("General settings:");
                this._logger.Info($"Ip = {clientSettings?.Ip}");
                this._logger.Info($"Port = {clientSettings?.Port}");
                this._logger.Info($"Namespace = {clientSettings?.Namespace}");
                this._logger.Info($"Set = {clientSettings?.Set}");
                this._logger.Info("Write settings:");
                this._logger.Info($"SocketTimeout = {clientSettings.WritePolicy.SocketTimeoutMs} ms");
                this._logger.Info($"TotalTimeout = {clientSettings.WritePolicy.TotalTimeoutMs} ms");
                this._logger.Info($"MaxRetries = {clientSettings.WritePolicy.MaxRetries}");
                this._logger.Info($"SleepBetweenRetries = {clientSettings.WritePolicy.SleepBetweenRetriesMs} ms");
                this._logger.Info("Read settings:");
                this._logger.Info($"SocketTimeout = {clientSettings.ReadPolicy.SocketTimeoutMs} ms");
                this._logger.Info($"TotalTimeout = {clientSettings.ReadPolicy.TotalTimeoutMs} ms");
                this._logger.Info($"MaxRetries = {clientSettings.ReadPolicy.MaxRetries}");
                this._logger.Info($"SleepBetweenRetries = {clientSettings.ReadPolicy.SleepBetweenRetriesMs} ms");
                
                this._settings = clientSettings ?? throw new ArgumentNullException(nameof(clientSettings));
                this._client = new AerospikeClient(this._settings.Ip, (int)this._settings.Port);

                // Creates indexes for the base set itself; for example, Set "metrics" yields
                // metrics_timestamp_idx, metrics_tags_keys_idx and metrics_tags_vals_idx.
                CreateSecondaryIndexesInternal(_settings.Set);
                
                CreateMappers();
                this._logger.Info("Initialize: success");
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format(Str.FailedToInitialize, nameof(PerformanceClient)), ex);
            }
        }
        #endregion

        #region Save methods

        /// <summary>
        /// Writes each metric to the base set, not to a table set, and holds the lock for the whole
        /// batch. A failure part way stops the loop, and records already written stay stored.
        /// </summary>
        public void SaveMetrics(List<DtoMetricInternal> metrics)
        {
            if (metrics == null)
            {
                _logger.Error(string.Format(Str.ParameterNotValid, nameof(metrics)));
                throw new ArgumentNullException(string.Format(Str.ParameterNotValid, nameof(metrics)));
            }

            lock (_syncObj)
            {
                try
                {
                    this._logger.Info($"Save metrics: started. Objects count: {metrics.Count}");
                    var sw = new Stopwatch();
                    sw.Start();
                    foreach (var metric in metrics)
                    {
                        var id = metric.Id;
                        if (string.IsNullOrWhiteSpace(id))
                        {
                            // A blank Id gets a new GUID key, so saving the same id-less metric
                            // twice creates two records instead of overwriting one.
                            id = Guid.NewGuid().ToString();
                        }

                        var key = new Key(this._settings.Namespace, this._settings.Set, id);
                        // Bin names come from the mapper's map for DtoMetricInternal, so
                        // CreateMappers must have run first.
                        var timeStamp = new Bin(this._mapper.GetAerospikePropertyName<DtoMetricInternal>(nameof(DtoMetricInternal.TimeStamp)), metric.TimeStamp);
                        var tags = new Bin(this._mapper.GetAerospikePropertyName<DtoMetricInternal>(nameof(DtoMetricInternal.Tags)), metric.Tags);
                        var fields = new Bin(this._mapper.GetAerospikePropertyName<DtoMetricInternal>(nameof(DtoMetricInternal.Fields)), metric.Fields);

                        // A fresh policy is built for each record from the configured write
                        // settings, including RecordTtl as its expiration.
                        var policy = this.CreateWritePolicy();

                        this._client.Put(policy, key, fields, tags, timeStamp);
                    }

                    sw.Stop();

                    this._logger.Info("Save metrics: success. Time elapsed: " + sw.Elapsed);
                }
                catch (Exception ex)
                {
                    this._logger.Error("Save metrics: failed. Error: " + ex.Message);
                    this.LogStackTraceOnDebug(ex);
                    // The inner exception keeps the original error; its stack trace is logged only
                    // at debug level.
                    throw new InvalidOperationException(Str.FailedToSaveMetrics, ex);
                }
            }
        }
        #endregion

        #region Get methods

        #endregion

        #region Dispose
        public void Dispose()
        {
            this._client.Dispose();
        }
        #endregion

        #region Utils

        /// <summary>
        /// Creates a numeric index on the timestamp bin, which the read range filter relies on, and
        /// two string indexes on the tags map: one over its keys and one over its values.
        /// </summary>
        private void CreateSecondaryIndexesInternal(string setName)
        {
            this.CreateSecondaryIndex(this._settings.Namespace, setName, "timestamp", IndexType.NUMERIC);
            this.CreateSecondaryIndex(this._settings.Namespace, setName, "tags", IndexType.STRING,
                IndexCollectionType.MAPKEYS);
            this.CreateSecondaryIndex(this._settings.Namespace,  setName, "tags", IndexType.STRING,
                IndexCollectionType.MAPVALUES);
        }

        /// <summary>
        /// Index names follow {set}_{bin}_idx, with a keys or vals suffix for map-key or map-value
        /// indexes; other collection types get no suffix. For example, set metrics.cpu, bin tags
        /// and MAPVALUES give metrics.cpu_tags_vals_idx.
        /// </summary>
        private void CreateSecondaryIndex(string ns, string set, string binName, IndexType indexType,
            IndexCollectionType? indexCollectionType = null)
        {
            string? collectionIndexNameSuffix = null;

            if (indexCollectionType is not null)
            {
                collectionIndexNameSuffix = indexCollectionType switch
                {
                    IndexCollectionType.MAPKEYS => "keys",
                    IndexCollectionType.MAPVALUES => "vals",
                    _ => collectionIndexNameSuffix
                };
            }

            var indexName = collectionIndexNameSuffix is null
                ? $"{set}_{binName}_idx"
                : $"{set}_{binName}_{collectionIndexNameSuffix}_idx";

            // Existing indexes are skipped. Every caller passes _settings.Namespace as ns, so the
            // check and the create use the same namespace.
            if (this._client.IndexExists(this._settings.Namespace, indexName))
            {
                return;
            }

            this._logger.Debug("Create secondary index: started. [" +
                               "NameSpace: '" + ns + "', " +
                               "Set: '" + set + "', " +
                               "IndexName: '" + indexName + "', " +
                               "BinName: '" + binName + "', " +
                               "IndexType: '" + indexType + "', " +
                               $"IndexCollectionType: '{indexCollectionType?.ToString() ?? "<NULL>"}'" +
                               "]");
            try
            {
                var policy = new Policy();
                // A timeout of zero removes the client-side time limit on the create request.
                policy.SetTimeout(0);
                IndexTask task = null!;

                if (indexCollectionType is null)
                {
                    task = this._client.CreateIndex(policy, ns, set, indexName, binName, indexType);
                }
                else
                {
                    task = this._client.CreateIndex(policy, ns, set, indexName, binName, indexType,
                        indexCollectionType ?? IndexCollectionType.DEFAULT);
                }

                // Blocks until the server reports the index as built, so constructing the client
                // or calling CreateSecondaryIndexes waits for index builds.
                task.Wait();
                this._logger.Debug("Create secondary index: success");
            }
            catch (AerospikeException ex)
            {
                this._logger.Debug(ex.Message);
                // An index-already-exists error is tolerated, which covers an index created
                // elsewhere between the existence check and this call; other Aerospike errors
                // propagate.
                if (ex.Result != ResultCode.INDEX_ALREADY_EXISTS)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                this._logger.Error("Create secondary index: failed. Error: " + ex.Message);
                throw;
            }
        }

        private void CreateMappers()
        {
            this._logger.Debug("Create type maps: started");
            this._mapper = new AerospikeMapper();
            // The DtoMetricInternal map is registered before the complex maps; both SaveMetrics
            // overloads look up bin names through it.
            this._mapper.CreateMap<DtoMetricInternal>(true);
            this.CreateComplexMappers();
            this._logger.Debug("Create type maps: success");
        }

        /// <summary>
        /// Built from the configured write settings, with RecordTtl as expiration; SendKey decides
        /// whether the user key is stored with the record.
        /// </summary>
        private WritePolicy CreateWritePolicy()
        {
            var policy = new WritePolicy();
            policy.SetTimeouts(this._settings.WritePolicy.SocketTimeoutMs, this._settings.WritePolicy.TotalTimeoutMs);
            policy.maxRetries = this._settings.WritePolicy.MaxRetries;
            policy.sleepBetweenRetries = this._settings.WritePolicy.SleepBetweenRetriesMs;
            policy.expiration = this._settings.WritePolicy.RecordTtl;
            policy.sendKey = this._settings.WritePolicy.SendKey;

            return policy;
        }

        /// <summary>
        /// The read counterpart of CreateWritePolicy; it sets no expiration because queries don't
        /// write.
        /// </summary>
        private QueryPolicy CreateQueryPolicy()
        {
            var policy = new QueryPolicy();
            policy.SetTimeouts(this._settings.ReadPolicy.SocketTimeoutMs, this._settings.ReadPolicy.TotalTimeoutMs);
            policy.maxRetries = this._settings.ReadPolicy.MaxRetries;
            policy.sleepBetweenRetries = this._settings.ReadPolicy.SleepBetweenRetriesMs;
            policy.sendKey = this._settings.ReadPolicy.SendKey;

            return policy;
        }

        /// <summary>
        /// Logs the stack trace only at debug level; null-conditional access keeps a null exception
        /// from throwing here.
        /// </summary>
        private void LogStackTraceOnDebug(Exception ex) => this._logger?.Debug("Stack trace:\n" + ex?.StackTrace);

        /// <summary>
        /// Registers maps for the tag and field types, then a Record-to-TMetric conversion that
        /// reads the tags and fields map bins and the timestamp bin by their literal names. These
        /// names must match the bin names written through the DtoMetricInternal map and the indexed
        /// bins that the query filters on.
        /// </summary>
        private void CreateComplexMap<TMetric, TTags, TFields>()
            where TMetric : DtoMetricBase<TTags, TFields>, new()
            where TTags : DtoMetricTags
            where TFields : DtoMetricFields
        {
            this._mapper.CreateMap<TTags>(true);
            this._mapper.CreateMap<TFields>(true);
            this._mapper.CreateMap<Record, TMetric>((mapper, src) =>
            {
                var tagsMap = src.GetMap("tags");
                var fieldsMap = src.GetMap("fields");

                var tags = mapper.Map<TTags>(tagsMap);
                var fields = mapper.Map<TFields>(fieldsMap);

                var metric = new TMetric();
                
                metric.Timestamp = src.GetLong("timestamp");
                metric.Tags = tags;
                metric.Fields = fields;
                return metric;
            }, true);
        }

        /// <summary>
        /// Only these metric types can be read back; each type in s_supportedMetricTypes has its
        /// record mapping here.
        /// </summary>
        private void CreateComplexMappers()
        {
            CreateComplexMap<DtoCpuMetric, DtoMetricTags, DtoCpuFields>();
            CreateComplexMap<DtoDiskMetric, DtoDiskTags, DtoDiskFields>();
            CreateComplexMap<DtoDiskIOMetric, DtoDiskIOTags, DtoDiskIOFields>();
            CreateComplexMap<DtoMemoryMetric, DtoMetricTags, DtoMemoryFields>();
            CreateComplexMap<DtoNetworkMetric, DtoNetworkTags, DtoNetworkFields>();
            CreateComplexMap<DtoProcstatMetric, DtoProcstatTags, DtoProcstatFields>();
            CreateComplexMap<DtoSmartMetric, DtoSmartTags, DtoSmartFields>();
        }

        #endregion

        #region IPerformanceClient

        /// <summary>
        /// Creates the same three indexes for one table's set. For example, Set metrics and table
        /// cpu_load give set metrics.cpu_load and index metrics.cpu_load_timestamp_idx, which reads
        /// on that table need.
        /// </summary>
        public void CreateSecondaryIndexes(string tableName)
        {
            EnsureTableName(tableName);
            
            CreateSecondaryIndexesInternal(this._settings.Set + "." + tableName);
        }

        /// <summary>
        /// Writes into the table's own set with the request's TTL. Unlike the list overload, it
        /// takes no lock and does not wrap errors. A null Metrics makes Any throw
        /// ArgumentNullException, and an empty one returns without writing.
        /// </summary>
        public void SaveMetrics(SaveMetricsRequest request)
        {
            if (request is null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            EnsureTableName(request.TableName);
            var metrics = request.Metrics;

            if (!metrics.Any())
            {
                return;
            }

            try
            {
                var timestampBinName = this._mapper.GetAerospikePropertyName<DtoMetricInternal>(nameof(DtoMetricInternal.TimeStamp));
                var tagsBinName = this._mapper.GetAerospikePropertyName<DtoMetricInternal>(nameof(DtoMetricInternal.Tags));
                var fieldsBinName = this._mapper.GetAerospikePropertyName<DtoMetricInternal>(nameof(DtoMetricInternal.Fields));
                var set = $"{this._settings.Set}.{request.TableName}";
                var policy = this.CreateWritePolicy();
                // One policy serves the whole batch, with the request's RecordTtl replacing the
                // configured TTL.
                policy.expiration = request.RecordTtl;

                foreach (var metric in metrics)
                {
                    var id = metric.Id;
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        // Uses the same GUID fallback as the list overload, so id-less metrics
                        // always produce new records.
                        id = Guid.NewGuid().ToString();
                    }

                    var key = new Key(this._settings.Namespace, set, id);
                    var timeStamp = new Bin(timestampBinName, metric.TimeStamp);
                    var tags = new Bin(tagsBinName, metric.Tags);
                    var fields = new Bin(fieldsBinName, metric.Fields);
                    this._client.Put(policy, key, timeStamp, tags, fields);
                }

            }
            catch (Exception)
            {
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Serves both as the list of types GetMetrics accepts and as the source of the tag value
        /// the query matches; for example, DtoCpuMetric maps to cpu.
        /// </summary>
        private static readonly Dictionary<Type, string> s_supportedMetricTypes = new()
        {
            { typeof(DtoCpuMetric),    CpuMetricNameValue },
            { typeof(DtoDiskMetric),   DiskMetricNameValue },
            { typeof(DtoDiskIOMetric), DiskIOMetricNameValue },
            { typeof(DtoMemoryMetric), MemoryMetricNameValue },
            { typeof(DtoNetworkMetric), NetworkMetricNameValue },
            { typeof(DtoProcstatMetric), ProcstatMetricNameValue },
            { typeof(DtoSmartMetric), SmartMetricNameValue }
        };

        /// <summary>
        /// Checks run in order: an unsupported T throws ArgumentException, then a null query
        /// throws, then an invalid table name. The query runs eagerly, so the results are complete
        /// and server errors surface during this call, not during enumeration.
        /// </summary>
        public IEnumerable<T> GetMetrics<T>(GetMetricsQuery query)
            where T : DtoMetricBase
        {
            if (!s_supportedMetricTypes.ContainsKey(typeof(T)))
            {
                throw new ArgumentException($"Type '{typeof(T)}' is not supported.", nameof(T));
            }

            if (query is null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            EnsureTableName(query.TableName);

            try
            {
                return GetMetricsInternal<T>(query);            
            }
            catch (Exception)
            {
                throw;
            }
        }

        private IEnumerable<T> GetMetricsInternal<T>(GetMetricsQuery query) where T : DtoMetricBase
        {
            // Reads the per-table set that SaveMetrics(SaveMetricsRequest) writes, e.g.
            // metrics.cpu_load.
            var set = $"{this._settings.Set}.{query.TableName}";

            var metricType = s_supportedMetricTypes[typeof(T)];

            var s = new Statement();
            s.SetNamespace(_settings!.Namespace);
            s.SetSetName(set);
            // The range filter on the indexed timestamp bin includes both ends, so From 100 and To
            // 200 return timestamps 100 through 200. It needs the numeric timestamp index on this
            // set.
            s.SetFilter(Filter.Range("timestamp", query.TimestampFrom, query.TimestampTo));
            // A postfix predicate: it iterates the tags map values, binds each to k, and keeps the
            // record when any value equals the metric type name. For DtoCpuMetric, a record passes
            // if any of its tag values is cpu.
            s.SetPredExp(
                PredExp.StringVar("k"),
                PredExp.StringValue(metricType),
                PredExp.StringEqual(),
                PredExp.MapBin("tags"),
                PredExp.MapValIterateOr("k")
            );
            var p = this.CreateQueryPolicy();
            var result = new List<T>();

            // Disposing the record set closes the query stream, including when mapping throws.
            using (var rs = this._client.Query(p, s))
            {
                while (rs.Next())
                {
                    var obj = this._mapper.Map<Record, T>(rs.Record);
                    result.Add(obj);
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts 3 to 32 characters: a lowercase letter, then lowercase letters, digits or
        /// underscores, ending in a letter or digit. For example, cpu_load passes, while ab, Cpu
        /// and load_ fail.
        /// </summary>
        private static void EnsureTableName(string? tableName)
        {
            if (string.IsNullOrEmpty(tableName)
                || tableName!.Length > 32
                || !SaveMetricsRequest.ValidateTableName(tableName))
            {
                throw new ArgumentException("Table name is invalid.", nameof(tableName));
            }
        }

        #endregion
    }
}
