/*
 * Describes storage nodes and their sync interfaces. DtoStorageNode gathers a node's address,
 * login, capacity figures, license, status, volume counts, adapters and hardware, with
 * DtoHardwareInfo nested inside it. DtoStorageNodeState carries only the reboot flag and
 * DtoResyncStatus only an estimated time in seconds. The two interface classes cannot be changed
 * once constructed, unlike the settable node records.
 */
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoSyncInterface
    {
        /// <summary>
        /// Both fields are readonly, so Type and Ip are fixed by the constructor and cannot change
        /// afterwards.
        /// </summary>
        public readonly DtoSyncInterfaceType Type;

        public readonly string Ip;

        public DtoSyncInterface(DtoSyncInterfaceType type, string ip)
        {
            Type = type;
            Ip = ip;
        }
    }

    public class DtoActiveSyncInterface : DtoBase
    {
        /// <summary>
        /// Get-only properties are set once in the constructor; Port is a string here, unlike the
        /// int DtoStorageNode.Port.
        /// </summary>
        public string IpAddress { get; }
        public string Port { get; }
        public string SubnetMask { get; }

        public DtoActiveSyncInterface(string ip, string port, string subnetMask)
        {
            IpAddress = ip;
            Port = port;
            SubnetMask = subnetMask;
        }
    }

    public class DtoStorageNode : DtoBase
    {
        public string Ip { get; set; }

        public int Port { get; set; }

        public string Login { get; set; }

        // This node exists in SAN console
        public bool IsLocal { get; set; }

        public bool NeedReboot { get; set; }

        public string NodeName { get; set; }

        public decimal FreeSpace { get; set; }

        public decimal AvailableSizeForDiskCreation { get; set; }

        public decimal AvailableCacheSizeMb { get; set; }

        public DtoStorageNodeType NodeType { get; set; }

        public string[] Partners { get; set; }

        /// <summary>
        /// Raw capacity figures are long byte counts, while FreeSpace and
        /// AvailableSizeForDiskCreation above are decimals with no unit given here.
        /// </summary>
        public long RawCapacityBytes { get; set; }

        public long RawFreeCapacityBytes { get; set; }

        public long RawAvailableCapacityBytes { get; set; }

        /// <summary>
        /// Nullable, so besides true and false the value can be null, and readers must handle all
        /// three.
        /// </summary>
        public bool? SshAccessEnabled { get; set; }

        public string Version { get; set; }
        
        public string ApplianceVersion { get; set; }

        public DtoNodeLicense License { get; set; }

        public DtoApplianceStatus Status { get; set; }

        public IEnumerable<DtoSyncInterface> SyncInterfaces { get; set; }

        public DtoAvailabilityStatusInfo AvailabilityStatusInfo { get; set; }

        public bool LicenseInstalled { get; set; }

        public bool HaLicenseInstalled { get; set; }

        /// <summary>
        /// Like SshAccessEnabled, both network flags are nullable and may be left null.
        /// </summary>
        public bool? DataNetworkConfigured { get; set; }

        public bool? ReplicaNetworkConfigured { get; set; }

        /// <summary>
        /// Three separate counters; nothing here ties VolumeCount to the other two, so do not
        /// assume it is their sum.
        /// </summary>
        public int StandardVolumeCount { get; set; }
        public int RawVolumeCount { get; set; }
        public int VolumeCount { get; set; }
        public DtoNetworkAdapter[] NetworkAdapters { get; set; }

        public DtoHardwareInfo Hardware { get; set; }
    }

    public class DtoHardwareInfo
    {
        public long MemorySizeBytes { get; set; }
        public int CPU { get; set; }
    }

    public class DtoStorageNodeState : DtoBase
    {
        public bool NeedReboot { get; set; }
    }

    public class DtoResyncStatus
    {
        public long EstimatedTimeSec { get; set; }
    }
}
