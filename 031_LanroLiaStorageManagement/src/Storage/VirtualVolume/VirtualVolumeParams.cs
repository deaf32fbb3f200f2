using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    public class ChangeAccessRightsParams
    {
    }

    public class HAVirtualDiskCreationParams
    {
    }

    public class HaCommunicationChannel
    {
    }

    public class HaCommunicationChannelsConfig
    {
    }

    public class IscsiHaCommunicationChannelsConfig
    {
    }

    public class NvmfHaDeviceCreationParams
    {
    }

    public class NvmfHaPartnerDeletionParams
    {
    }

    public class NvmfVirtualVolumeCreationParams
    {
    }

    public class HaNvmfVirtualVolumeCreationParams
    {
    }

    public class PartnerHaCommunicationChannelsConfig
    {
    }

    public class DtoStorageLUN
    {
    }

    /// <summary>
    /// A virtual disk of the storage service and the appliances it stands on.
    /// </summary>
    public class VirtualDisk
    {
        public string VolumeName { get; set; }
        public List<VirtualDiskAppliance> Appliances { get; set; } = new List<VirtualDiskAppliance>();
    }

    public class TargetAddress
    {
        public TargetAddress Clone()
        {
            return (TargetAddress)MemberwiseClone();
        }
    }
}
