namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    /// <summary>
    /// Supplies the identity of the host the plugin runs on.
    /// </summary>
    internal interface IHostInfoProvider
    {
        /// <summary>
        /// Hostname of our current VSA
        /// </summary>
        string GetHostName();

        /// <summary>
        /// Host id.
        /// </summary>
        string GetHostId();

        /// <summary>
        /// Check if current node is a local node 
        /// (aka node which interface service is being installed)
        /// </summary>
        bool IsLocal { get; }
    }
}
