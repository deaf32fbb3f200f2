namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Cache modes enumeration.
    /// </summary>
    public enum CacheMode
    {
        /// <summary>
        /// Значение не определено.
        /// </summary>
        NONE = 0,

        /// <summary>
        /// Значение, соответствующее режиму кэширования WRITE-BACK.
        /// </summary>
        WB = 1,

        /// <summary>
        /// Значение, соответствующее режиму кэширования WRITE-THROW.
        /// </summary>
        WT = 2,
    }
}
