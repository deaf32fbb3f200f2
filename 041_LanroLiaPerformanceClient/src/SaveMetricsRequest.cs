using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanroLia.Performance.Client.DTO;

namespace LanroLia.Performance.Client
{
    /// <summary>
    /// Carries one batch for a single table; all records in it are written with the same lifetime.
    /// </summary>
    public sealed class SaveMetricsRequest
    {
        /// <summary>
        /// Requires 3 to 32 characters: a lowercase letter first, a lowercase letter or digit last,
        /// and only lowercase letters, digits and underscores between; for example "cpu_1" matches
        /// and "_cpu" or "cpu_" do not.
        /// </summary>
        private static readonly Regex s_nameRegex = new(@"^[a-z][a-z0-9_]{1,30}[a-z0-9]$");

        /// <summary>
        ///     ValidateTableName
        /// </summary>
        /// <param name="tableName">Parameter</param>
        public static bool ValidateTableName(string tableName) => s_nameRegex.IsMatch(tableName);

        /// <summary>
        ///     Destination table name
        /// </summary>
        public string? TableName { get; set; }

        /// <summary>
        ///     Record TTL in seconds
        /// </summary>
        public int RecordTtl { get; set; }
        
        /// <summary>
        ///     Records collection
        /// </summary>
        public IEnumerable<DtoMetricInternal> Metrics { get; set; } = null!;
    }
}
