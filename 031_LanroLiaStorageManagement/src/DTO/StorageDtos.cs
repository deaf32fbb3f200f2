using System;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// A storage pool of an appliance.
    /// </summary>
    public class ApplianceStoragePool
    {
        public string Name { get; set; }
        public string FriendlyName { get; set; }
    }

    public class DtoDeleteDisksParams
    {
        public List<DtoDiskIdentity> Disks { get; set; } = new List<DtoDiskIdentity>();
    }

    public class DtoPersistStoragePool
    {
    }

    public class DtoPersistStorageDisk
    {
    }

    public class DtoPersistStorageVolume
    {
    }

    public class DtoPersistPhysicalDisk
    {
        public string Name { get; set; }
        public string PartitionUuid { get; set; }
    }

    public class DtoStagedImport
    {
    }

    public class StagedImportPoolGroup
    {
    }

    public class StagedImportVolume
    {
    }

    public class DtoStorageAlert
    {
        public DtoAlertType Entity { get; set; }
        public string EntityName { get; set; }
        public string Description { get; set; }
        public string NodeId { get; set; }
        public string NodeName { get; set; }
    }

    public class DtoStorageAppliance
    {
    }

    public class DtoApplianceCredentials
    {
    }

    public class DtoDeleteAppliance
    {
    }

    public class DtoActiveSyncInterface
    {
    }

    public class DtoAddHaPartnerParams
    {
    }

    public class DtoAddPartnerResultInfo
    {
    }

    public class DtoDeleteHaPartnerParams
    {
    }

    public class DtoEditHaSyncPriority
    {
    }

    public class DtoEditMaintenanceMode
    {
    }

    public class DtoHaSynchronizationParams
    {
    }

    public class DtoStorageChangeSyncStrategyParams
    {
    }

    public class DtoDataPool
    {
    }

    public class DtoOpenCASParams
    {
    }

    public class DtoZFSParams
    {
    }

    public class LvDetails
    {
        public string VgName { get; set; }
        public string LvName { get; set; }
    }

    public class PvDetails
    {
        public string PvName { get; set; }
        public string VgName { get; set; }
    }

    public class RegisterIscsiTaskInfo
    {
    }

    public class CompleteIscsiTaskInfo
    {
    }

    public class VirtualDiskAppliance
    {
        public string ApplianceId { get; set; }
        public string VirtualDiskId { get; set; }
        public string IscsiLun { get; set; }
        public string VolumeName { get; set; }

        public VirtualDiskAppliance Clone()
        {
            return (VirtualDiskAppliance)MemberwiseClone();
        }
    }

    public class Bmc
    {
    }

    /// <summary>
    /// A licence as the licence service reports it for a storage node.
    /// </summary>
    public class MiverelStorageNodeLicense
    {
        public int LicenseID { get; set; }
        public string UserName { get; set; } = string.Empty;
        public string Organization { get; set; } = string.Empty;
        public string MachineID { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
        public string LicenseName { get; set; } = string.Empty;
        public int ActiveLicenseCount { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int TrialDaysLeft { get; set; }
        public long MaxStorageCapacityBytes { get; set; }
        public int ServersPerLicense { get; set; }
        public string LicensedPlugins { get; set; }
        public string UnlimitedPlugins { get; set; }
        public int LicenseTypeNumber { get; set; }
        public bool LicenseFree { get; set; }
        public bool LicenseTrial { get; set; }
        public bool HaLicenseInstalled { get; set; }
        public bool StandaloneLimited { get; set; }
        public bool HALimited { get; set; }
        public DtoLicenseFlags Flags { get; set; } = new DtoLicenseFlags();
    }
}
