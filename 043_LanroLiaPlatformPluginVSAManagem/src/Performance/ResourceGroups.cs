namespace LanroLia.Platform.Plugin.VSAManagement.Performance
{
    /// <summary>
    /// Keys for the monitor registry. They are lowercase because lookups lowercase the requested
    /// name first.
    /// </summary>
    internal class ResourceGroups
    {
        /// <summary>
        /// CPU resource usage monitor.
        /// </summary>
        public const string Cpu = "cpu";

        /// <summary>
        /// Storage resource usage monitor.
        /// </summary>
        public const string Storage = "disk";

        /// <summary>
        /// Memory resource usage monitor.
        /// </summary>
        public const string Memory = "memory";

        /// <summary>
        /// Network resource usage monitor.
        /// </summary>
        public const string Network = "network";
    }
}
