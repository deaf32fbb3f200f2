/*
 * Request to delete a file share, picked by node id and share uid, with its type and a forced
 * flag.
 */
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareDeleteParams.
/// </summary>
[DataContract, Serializable]
public class FileShareDeleteParams : ModelObject
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "fileShareType")]
    public FileShareType FileShareType { get; set; }

    /// <summary>
    /// False when omitted, so a delete is forced only if the client sends true.
    /// </summary>
    [DataMember(Name = "forced")]
    public bool Forced { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "fileShareUid")]
    public string FileShareUid { get; set; }
}
