using System;

namespace MiveRel.Service.Client.Common.Types
{
    /// <summary>
    /// Role of a node in an HA device; the first values are the service's node types.
    /// ChildHANode marks the partner's copy of a device created from another node.
    /// </summary>
    [Flags]
    public enum MiverelHaNodeType
    {
        Unknown = 0,
        Sync = 0x1,
        Async = 0x2,
        Heartbeat = 0x4,
        Witness = 0x8,
        SIS = 0x10,
        ChildHANode = 0x20
    }

    public enum MiverelFailoverType
    {
        Heartbeat = 0,
        NodeMajority = 1
    }

    public enum MiverelSyncPriority
    {
        Unknown = 0,
        Balanced = 1,
        FasterSynchronization = 2,
        FasterClientProcessing = 3,
        Witness = 4
    }

    /// <summary>
    /// Where an HA device keeps its synchronization journal: in RAM, or in files on disk written on
    /// failure only or continuously.
    /// </summary>
    public enum SyncJournalMode
    {
        Ram = 0,
        DiskFailure = 1,
        DiskContinuous = 2
    }

    /// <summary>
    /// Features the node's licence allows, as the storage service reports them.
    /// </summary>
    [Flags]
    public enum LicenseFeature
    {
        None = 0,
        Ha = 0x1,
        Vtl = 0x2,
        SpdkNvmf = 0x4,
        SwVsan = 0x8,
        FileShares = 0x10,
        VcenterPlugin = 0x20,
        BackupRepo = 0x40
    }
}
