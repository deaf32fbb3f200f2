namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    /// <summary>
    /// Represents registrator of preconfigured accesses
    /// </summary>
    internal interface IPreconfiguredAccessRegistrator
    {
        /// <summary>
        /// Registers preconfigured accesses in the system
        /// </summary>
        void RegisterConfiguredAccess();
    }
}
