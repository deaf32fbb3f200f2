/*
 * Describes a persisted disk and the options a pool layout offers. DtoAvailablePoolLayout is the
 * root: for one pool type it gives disk-count limits and a hot-spare option, then nests group
 * rules, space settings and extension options. All members are plain settable properties with no
 * validation, so limits such as Min and Max are only data that the consumer must apply.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoPersistStorageDisk
    {
        public string Id { get; set; }

        public string PartitionUuid { get; set; }

        public string Name { get; set; }

        public string Serial { get; set; }

        public MediaType MediaType { get; set; }

        public long SizeBytes { get; set; }

        public string SlotNumber { get; set; }

        public string BusProtocol { get; set; }

        public PhysicalDiskState State { get; set; }

        public bool IsHotSpare { get; set; }
    }

    public class DtoAvailablePoolLayout
    {
        public DtoPoolType Type { get; set; }

        public int MinNumberOfDisks { get; set; }

        /// <summary>
        /// Nothing here checks that MinNumberOfDisks does not exceed MaxNumberOfDisks.
        /// </summary>
        public int MaxNumberOfDisks { get; set; }

        public bool HotSpareOptAvailable { get; set; }

        public DtoGroupsSettings GroupsSettings { get; set; }

        public DtoSpaceSettings SpaceSettings { get; set; }

        public DtoExtendingMethods ExtendingMethods { get; set; }
    }

    public class DtoGroupsSettings
    {
        public bool NumberOfGroupsOptAvailable { get; set; }

        public int MinNumberOfGroups { get; set; }

        public int MaxDisksInGroup { get; set; }

        public int MinDisksInGroup { get; set; }

        /// <summary>
        /// Both switch targets are nullable pool types, so either may carry no value.
        /// </summary>
        public DtoPoolType? SwitchToStripe { get; set; }

        public DtoPoolType? SwitchToFlat { get; set; }

        /// <summary>
        /// Nullable, so either hot-spare cap may be absent.
        /// </summary>
        public int? MaxHotSpareNumberLessThan12Disks { get; set; }

        public int? MaxHotSpareNumberMoreThan11Disks { get; set; }
    }

    public class DtoSpaceSettings
    {
        public string SpaceEfficiency { get; set; }

        public double UsableCapacityCoefficient { get; set; }

        public bool SpaceReservationOptAvailable { get; set; }

        /// <summary>
        /// SpaceReservationPercent sits beside its own Min and Max, but nothing here keeps it in
        /// range; for example, 5 with bounds of 10 and 50 is accepted.
        /// </summary>
        public int SpaceReservationPercent { get; set; }

        public int SpaceReservationPercentMin { get; set; }

        public int SpaceReservationPercentMax { get; set; }
    }

    public class DtoExtendingMethods
    {
        public bool AddingDiskOptAvailable { get; set; }

        public bool AddingGroupsOptAvailable { get; set; }

        public bool RemoveHotSpareDiskOptAvailable { get; set; }
    }
}
