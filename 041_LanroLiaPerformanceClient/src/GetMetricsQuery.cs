/*
 * Carries the table name and the time window, in Unix seconds, that GetMetrics reads; the
 * DateTimeOffset constructor converts both ends, so their sub-second parts are dropped.
 */
using System;

namespace LanroLia.Performance.Client
{
    /// <summary>
    ///     Lists query options
    /// </summary>
    public sealed class GetMetricsQuery
    {
        /// <summary>
        ///     Table name
        /// </summary>
        public string? TableName { get; set; }

        /// <summary>
        ///     Unix timestamp from
        /// </summary>
        public long TimestampFrom { get; set; }

        /// <summary>
        ///     Unix timestamp to
        /// </summary>
        public long TimestampTo { get; set; }

        public GetMetricsQuery(string tableName, long timestampFrom, long timestampTo)
        {
            this.TableName = tableName;
            this.TimestampFrom = timestampFrom;
            this.TimestampTo = timestampTo;
        }

        public GetMetricsQuery(string tableName, DateTimeOffset dateFrom, DateTimeOffset dateTo)
            : this(tableName, dateFrom.ToUnixTimeSeconds(), dateTo.ToUnixTimeSeconds())
        {
        }

        public override string ToString()
        {
            // Both ends render at offset zero, because FromUnixTimeSeconds returns UTC values. A
            // timestamp outside DateTimeOffset's range throws ArgumentOutOfRangeException here;
            // for example, From 0 renders the Unix epoch.
            var dateTimeFrom = DateTimeOffset.FromUnixTimeSeconds(this.TimestampFrom).ToString();
            var dateTimeTo = DateTimeOffset.FromUnixTimeSeconds(this.TimestampTo).ToString();

            return string.Format(
                "From: " + dateTimeFrom + " To: " + dateTimeTo);
        }
    }
}
