using LanroLia.Performance.Client.DTO;
using System;
using System.Collections.Generic;

namespace LanroLia.Performance.Client
{
    /// <summary>
    ///     Provide methods for interact with main repository
    /// </summary>
    public interface IPerformanceClient : IDisposable
    {
        /// <summary>
        ///     Provides method for creating metrics in storage
        /// </summary>
        /// <param name="dtos">DtoMetricInternal source list</param>
        void SaveMetrics(List<DtoMetricInternal> dtos);

        /// <summary>
        /// Validates the table name and writes into "{Set}.{TableName}" with the request's
        /// lifetime; an empty batch returns without writing.
        /// </summary>
        void SaveMetrics(SaveMetricsRequest request);

        /// <summary>
        ///     Creates the secondary indexes of the table's set "{Set}.{TableName}"
        /// </summary>
        void CreateSecondaryIndexes(string tableName);

        /// <summary>
        ///      Provides method for getting all metrics by query
        /// </summary>
        /// <param name="query">GetMetriques query</param>
        /// <returns>Get metrics results</returns>
        IEnumerable<T> GetMetrics<T>(GetMetricsQuery query)
            where T : DtoMetricBase;
    }
}
