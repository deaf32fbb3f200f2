/*
 * Describes a managed file share: where it lives, its state, its storage and reach, and its
 * capacity; FileShareInfoNFS and FileShareInfoSMB each add access settings and a fixed object
 * type.
 */
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareInfo; a model, so a task's result (the share made) is answered in this form.
/// </summary>
[DataContract, Serializable]
public class FileShareInfo : ModelBase
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "fileShareUid")]
    public string FileShareUid { get; set; }

    /// <summary>
    /// Marked nullable, as are pool, path and owner, so consumers should allow these to be missing.
    /// </summary>
    [DataMember(Name = "fileShareName")]
    public string? FileShareName { get; set; }

    [DataMember(Name = "fileShareType")]
    public FileShareType FileShareType { get; set; }

    /// <summary>
    /// Reads as Active (0) when it is not set.
    /// </summary>
    [DataMember(Name = "fileShareState")]
    public FileShareState FileShareState { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "volumeName")]
    public string VolumeName { get; set; }

    [DataMember(Name = "poolName")]
    public string? PoolName { get; set; }

    [DataMember(Name = "pathOnVolume")]
    public string? PathOnVolume { get; set; }

    /// <summary>
    /// A list, so one share can have several network paths.
    /// </summary>
    [DataMember(Name = "networkPath")]
    public List<string> NetworkPath { get; set; }

    [DataMember(Name = "owner")]
    public string? Owner { get; set; }

    /// <summary>
    /// Nullable, so an unknown size is sent as null rather than 0; the same holds for the free
    /// capacity.
    /// </summary>
    [DataMember(Name = "usedCapacityBytes")]
    public long? UsedCapacityBytes { get; set; }

    [DataMember(Name = "freeCapacityBytes")]
    public long? FreeCapacityBytes { get; set; }
}
