/*
 * Fields common to file-share DTOs: where the share sits (node, volume, pool, path), its identity,
 * type and state, network paths, owner and capacity.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

/// <summary>
/// Common fields of a file share; the SMB and NFS types add their access settings.
/// </summary>
[DataContract]
public class DtoFileShareInfo : DtoBase
{
    public string NodeId { get; set; }

    public string FileShareUid { get; set; }

    public string? FileShareName { get; set; }

    public DtoFileShareType FileShareType { get; set; }

    public DtoFileShareState FileShareState { get; set; }

    public string VolumeId { get; set; }

    public string VolumeName { get; set; }

    public string? PoolName { get; set; }

    public string? PathOnVolume { get; set; }

    /// <summary>
    /// Starts empty rather than null, so paths can be added directly.
    /// </summary>
    public List<string> NetworkPath { get; set; } = new List<string>();

    public string? Owner { get; set; }

    /// <summary>
    /// Null marks an unknown capacity, which is not the same as zero bytes.
    /// </summary>
    public long? UsedCapacityBytes { get; set; }

    public long? FreeCapacityBytes { get; set; }
}
