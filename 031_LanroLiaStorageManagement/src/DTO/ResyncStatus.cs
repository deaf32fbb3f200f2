namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Resync, Finish and Speed are free-form strings. EstimatedTimeSec is the only numeric time
    /// value. Persent is a percentage, so 50 means half done.
    /// </summary>
    public class ResyncStatus
    {
        /// <summary>
        /// True if status is resync
        /// </summary>
        public bool IsResync { get; set; }

        /// <summary>
        /// Resync, %
        /// </summary>
        public double Persent { get; set; }

        /// <summary>
        /// Resync completion time
        /// </summary>
        public string Resync { get; set; } = string.Empty;

        /// <summary>
        /// Resync finish time
        /// </summary>
        public string Finish { get; set; } = string.Empty;

        /// <summary>
        /// Resync speed
        /// </summary>
        public string Speed { get; set; } = string.Empty;

        /// <summary>
        /// State
        /// </summary>
        public StorageState State { get; set; }

        /// <summary>
        /// Estimated time in seconds
        /// </summary>
        public long EstimatedTimeSec { get; set; }
    }
}
