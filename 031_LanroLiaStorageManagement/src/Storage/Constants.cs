/*
 * Collects shared storage-layer delegates and enums: appliance status, sync status, volume
 * availability, software interface type, cache mode, host events, cache LUN kinds and detailed
 * operation results.
 */
using PluginPersist.Entities;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Host;
using System;

namespace LanroLia.Storage.Management.Storage
{
    public delegate void WriteEvent(string entityName, string message);
    /// <summary>
    /// Pairs with HostEventType to report an appliance being added or removed.
    /// </summary>
    public delegate void HostEvent(HostEventType hostEventType, IStorageAppliance appliance);

    public enum ApplianceStatusEnum
    {
        Offline,
        Online,
        LimitedConnectivity
    }

    /// <summary>
    /// Same names and values as SPDK.SyncStatus but a separate type, so moving between the two
    /// needs a cast; the zero default is SYNCHRONIZING.
    /// </summary>
    public enum SyncStatus
    {
        UNKNOWN = -1,
        SYNCHRONIZING = 0,
        NOT_SYNCHRONIZED = 1,
        SYNCHRONIZED = 2,
        ONLINE = 3,
        NOT_APPLICABLE = 4
    }

    /// <summary>
    /// Duplicates SPDK.VirtualVolumeAvailabilityState by value, and an explicit cast converts
    /// between them.
    /// </summary>
    public enum VirtualVolumeAvailabilityState
    {
        Available = 1,
        Unavailable = 2,
        Unknown = 0
    }

    /// <summary>
    /// UNKNOWN is declared last, so the zero default is SYNC, not UNKNOWN.
    /// </summary>
    [Serializable]
    public enum SwInterfaceType
    {
        SYNC,
        HEARTBEAT,
        ISCSI,
        UNKNOWN
    }

    internal delegate bool UpdateDiskState(DTO.StoragePhysicalDisk physicalDisk);

    /// <summary>
    /// NONE is zero, so an unset CacheMode reads NONE.
    /// </summary>
    public enum CacheMode
    {
        NONE, WB, WT
    }

    public enum HostEventType
    {
        Add,
        Remove
    }


    public enum CacheLunType
    {
        MiveRelImageFile,
        MiveRelHa,
        SpdkNvmf,
        SpdkNvmfHa
    }

    /// <summary>
    /// Success is zero, so an unset DetailedResult reads Success.
    /// </summary>
    public enum DetailedResult
    {
        Success,
        Unknown,
        LicenseExpirated,
        TrialAfterPaidProhibited,
        LicenseTypeInvalid,
        LicenseServiceUnreachable,
        MiveRelVirtualSANUnreachable,
        ExpiredAndPrevTrialDetected,
        ValidateFileLicenseError,
        FreeAfterTrialDetected,
        WrongPlatformLicenseForKvmVm
    }
}
