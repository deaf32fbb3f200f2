using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareDeleteParams.
/// </summary>
[DataContract, Serializable]
public class FileShareDeleteParams
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "fileShareType")]
    public FileShareType FileShareType { get; set; }

    [DataMember(Name = "forced")]
    public bool Forced { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "fileShareUid")]
    public string FileShareUid { get; set; }
}
