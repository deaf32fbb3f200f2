/*
 * Identifies one file share on a node: its uid, its SMB or NFS type, its volume, and an optional
 * name, pool, path on the volume and owner.
 */
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

[DataContract]
public class DtoFileShareLocalInfo : DtoBase
{
    public string NodeId { get; set; }
    
    public string FileShareUid { get; set; }

    /// <summary>
    /// Defaults to SMB, the zero value, when not set.
    /// </summary>
    public DtoFileShareType FileShareType { get; set; }

    public string? FileShareName { get; set; }

    public string VolumeName { get; set; }

    public string? PoolName { get; set; }
    
    public string? PathOnVolume {get; set;}
    
    public string? Owner { get; set; }
}
