/*
 * A share found on the node, with its identity, volume, pool, path and owner; unlike FileShareInfo
 * it has no state, network paths or capacity and no base class.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareLocalInfo: a share the file-share scripts find on the node.
/// </summary>
[DataContract, Serializable]
public class FileShareLocalInfo
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "fileShareUid")]
    public string FileShareUid { get; set; }

    /// <summary>
    /// An unset type reads as SMB (0).
    /// </summary>
    [DataMember(Name = "fileShareType")]
    public FileShareType FileShareType { get; set; }

    [DataMember(Name = "fileShareName")]
    public string FileShareName { get; set; }

    [DataMember(Name = "volumeName")]
    public string VolumeName { get; set; }

    [DataMember(Name = "poolName")]
    public string PoolName { get; set; }

    [DataMember(Name = "pathOnVolume")]
    public string PathOnVolume { get; set; }

    [DataMember(Name = "owner")]
    public string Owner { get; set; }
}
