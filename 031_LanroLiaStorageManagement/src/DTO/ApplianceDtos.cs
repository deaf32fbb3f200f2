/*
 * Plain data holders for appliance operations: removing orphaned devices, actionable alerts,
 * hardware and volume lookups, fixing connectivity, adding appliances, checking their
 * compatibility, and join-partner tokens. None of them carries logic or validates its values. Some
 * start their strings as empty and their lists as new instances, so a new object reads as empty
 * rather than null. Others leave these members null until a caller sets them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// A device left on a node after its virtual disk is gone.
    /// </summary>
    public class DtoRemoveOrphanedDevice
    {
        /// <summary>
        /// Both identifiers start as empty strings, so an unset id reads as empty rather than null.
        /// </summary>
        public string NodeId { get; set; } = string.Empty;

        public string DeviceId { get; set; } = string.Empty;
    }

    /// <summary>
    /// How an alert can be resolved by the user.
    /// </summary>
    public enum EventResolution
    {
        /// <summary>
        /// None is the first value, 0, so an unset resolution is None.
        /// </summary>
        None,
        RescanDisks,
        RemoveOrphanedDevice
    }

    /// <summary>
    /// A storage alert with the action that resolves it.
    /// </summary>
    public class DtoActionableStorageAlert : DtoStorageAlert
    {
        /// <summary>
        /// Adds the resolving action to the alert fields inherited from DtoStorageAlert; when it is
        /// left unset it is None.
        /// </summary>
        public EventResolution Resolution { get; set; }
    }

    public class DtoHardwareInfo
    {
        public long MemorySizeBytes { get; set; }
        public int CPU { get; set; }
    }

    public class DtoGetVolumeInfoParam
    {
        public string NodeId { get; set; }
        public string VolumeId { get; set; }
    }

    /// <summary>
    /// Identifies one storage volume.
    /// </summary>
    public class VolumeInfo
    {
        /// <summary>
        /// Id and VolumeId are separate members, and nothing here ties one to the other.
        /// </summary>
        public string Id { get; set; }
        public string VolumeName { get; set; }
        public string NodeId { get; set; }
        public string VolumeId { get; set; }
    }

    public class DtoFixConnectivityData
    {
        /// <summary>
        /// Starts as an empty list, so node ids can be added without a null check.
        /// </summary>
        public List<string> NodeIds { get; set; } = new List<string>();
    }

    public class DtoFixConnectivityInfo : DtoBase
    {
        public DtoFixConnectivityResult Result { get; set; }
        /// <summary>
        /// Unlike NodeIds above, Messages starts null, as do both lists of DtoAddApplianceInfo.
        /// </summary>
        public List<string> Messages { get; set; }
    }

    public class DtoAddApplianceInfo : DtoBase
    {
        public List<string> AddedApplianceIps { get; set; }
        public List<string> FailedMessages { get; set; }
    }

    [Serializable]
    public class DtoAddAppliance : DtoBase
    {
        [DataMember] public string Ip { get; set; }
        [DataMember] public string Username { get; set; }
        [DataMember] public string Certificate { get; set; }
        [DataMember] public string SShPublicKey { get; set; }
    }

    public class DtoApplianceCompability : DtoBase
    {
        public DtoApplianceRequestEnum Result { get; set; }
        public string NodeName { get; set; }
        public string ApplianceVersion { get; set; }
        public long RawCapacityBytes { get; set; }
        public int PoolsCount { get; set; }
        public int VolumesCount { get; set; }
    }

    [Serializable]
    public class DtoGetJoinPartnerToken : DtoBase
    {
        [DataMember] public string partnerId { get; set; }
    }

    [Serializable]
    public class DtoJoinPartnerToken : DtoBase
    {
        /// <summary>
        /// Token and Username start as empty strings, so an unset token reads as empty.
        /// </summary>
        [DataMember] public string Token { get; set; } = string.Empty;
        [DataMember] public string Username { get; set; } = string.Empty;
    }
}
