namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Represents type of pool's profiles
    /// </summary>
    public enum PoolProfileType
    {
        /// <summary>
        /// Profiles a pool layout can be built from; Manual leaves the layout to the user.
        /// </summary>
        BetterRedundancy,
        HighCapacity,
        Performance,
        Manual,
        HardwareRAID,
        SingleDisk,
        CSAL
    }
}
