namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Every slot count defaults to 0. AvailableSlots is stored as given, not derived from the
    /// other counts, so readers should not assume it equals any sum or difference of them.
    /// </summary>
    public class DtoStorageVTLDeviceSlots
    {
        /// <summary>
        /// Storage slots
        /// </summary>
        public int StorageSlots { get; set; }

        /// <summary>
        /// Transport slots
        /// </summary>
        public int TransportSlots { get; set; }

        /// <summary>
        /// Drive slots
        /// </summary>
        public int DriveSlots { get; set; }

        /// <summary>
        /// Import/export slots
        /// </summary>
        public int ImportExportSlots { get; set; }

        /// <summary>
        /// Available slots
        /// </summary>
        public int AvailableSlots { get; set; }
    }
}
