/*
 * Writes metric batches as indented JSON to a local file instead of a remote store. The
 * constructor creates a missing target directory and can empty the file. Each SaveMetrics call
 * sorts the batch by timestamp and writes one JSON object that holds a session id, the save time,
 * the count and the metrics. The file is then either replaced or appended to, and a lock
 * serializes saves within the instance.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using Newtonsoft.Json;
using Microsoft.Extensions.Options;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services
{
    internal sealed class FileMetricsStoreOptions
    {
        public string FilePath { get; set; }
        public bool TruncateFileOnStartup { get; set; }
        public bool OverwriteFileOnEverySave { get; set; }
    }

    internal sealed class FileMetricsStore : IMetricsStore
    {
        private readonly FileMetricsStoreOptions _options;
        /// <summary>
        /// One id per store instance, so every object written by this instance carries the same
        /// sessionId.
        /// </summary>
        private readonly Guid _sessionId = Guid.NewGuid();
        private readonly object _mutex = new object();

        public FileMetricsStore(IOptions<FileMetricsStoreOptions> options)
        {
            _options = options.Value;
            string dir = Path.GetDirectoryName(_options.FilePath);
            // A bare file name has an empty directory part, so nothing is created and the relative
            // path resolves against the working directory.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            if (_options.TruncateFileOnStartup)
            {
                // Truncation happens once, when the store is constructed; WebServiceConfigurator
                // turns it on for the file stub.
                File.WriteAllText(_options.FilePath, "");
            }
        }

        public void SaveMetrics(IEnumerable<TelegrafMetric> metrics)
        {
            lock (_mutex)
            {
                // Materialized once so that Count() and serialization do not each re-run the sort.
                metrics = metrics.OrderBy(i => i.Timestamp).ToList();

                string json = JsonConvert.SerializeObject(new
                {
                    sessionId = _sessionId,
                    timestamp = DateTimeOffset.UtcNow,
                    count = metrics.Count(),
                    metrics = metrics
                }, Formatting.Indented);

                if (_options.OverwriteFileOnEverySave)
                {
                    File.WriteAllText(_options.FilePath, json);
                }
                else
                {
                    // Appended objects follow one another with no separator or enclosing array, so
                    // a file with several saves holds a sequence of JSON objects rather than one
                    // JSON document.
                    File.AppendAllText(_options.FilePath, json);
                }
            }
        }
    }
}
