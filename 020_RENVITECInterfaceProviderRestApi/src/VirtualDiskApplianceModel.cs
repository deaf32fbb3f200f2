/*
 * Carries one virtual disk appliance over the REST interface. Each property goes on the wire under
 * the name in its DataMember attribute, so renaming a property keeps clients working, but changing
 * a Name breaks them. The enum-typed members below use their own types to set how they are
 * written.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoVirtualDiskAppliance.
/// </summary>
[DataContract, Serializable]
public class VirtualDiskApplianceModel
{
    /// <summary>
    /// Enum state under "status"; it is separate from the bool ApplianceStatus below, which uses
    /// the "applianceStatus" key.
    /// </summary>
    [DataMember(Name = "status")]
    public ApplianceStatus Status { get; set; }

    [DataMember(Name = "applianceStatus")]
    public bool ApplianceStatus { get; set; }

    [DataMember(Name = "path")]
    public string Path { get; set; }

    [DataMember(Name = "applianceId")]
    public string ApplianceId { get; set; }

    [DataMember(Name = "applianceName")]
    public string ApplianceName { get; set; }

    [DataMember(Name = "poolId")]
    public string PoolId { get; set; }

    [DataMember(Name = "targetAddresses")]
    public IEnumerable<TargetAddress> TargetAddresses { get; set; }

    [DataMember(Name = "poolName")]
    public string PoolName { get; set; }

    /// <summary>
    /// Nullable, so an unset pool type goes out as null rather than as the enum's zero member.
    /// </summary>
    [DataMember(Name = "poolType")]
    public PoolType? PoolType { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "volumeName")]
    public string VolumeName { get; set; }

    [DataMember(Name = "storageInfo")]
    public string StorageInfo { get; set; }

    /// <summary>
    /// Bytes held in a long, so sizes above 2 GiB fit.
    /// </summary>
    [DataMember(Name = "volumeFreeSizeBytes")]
    public long VolumeFreeSizeBytes { get; set; }

    [DataMember(Name = "volumeUsableSizeBytes")]
    public long VolumeUsableSizeBytes { get; set; }

    [DataMember(Name = "haNodeType")]
    public MiverelHaNodeTypeModel HaNodeType { get; set; }

    [DataMember(Name = "iscsiLun")]
    public string IscsiLun { get; set; }

    [DataMember(Name = "synchronizationState")]
    public SynchronizationState SynchronizationState { get; set; }

    [DataMember(Name = "sessionAndACLs")]
    public List<SessionAndACL> SessionAndACLs { get; set; }

    [DataMember(Name = "virtualDiskId")]
    public string VirtualDiskId { get; set; }

    [DataMember(Name = "syncJournalStorageVolumeId")]
    public string SyncJournalStorageVolumeId { get; set; }

    [DataMember(Name = "syncJournalStorageVolumeName")]
    public string SyncJournalStorageVolumeName { get; set; }

    /// <summary>
    /// An unset value is 0, which reads as Unknown.
    /// </summary>
    [DataMember(Name = "virtualDiskAvailabilityState")]
    public VirtualVolumeAvailabilityState VirtualDiskAvailabilityState { get; set; }
}
