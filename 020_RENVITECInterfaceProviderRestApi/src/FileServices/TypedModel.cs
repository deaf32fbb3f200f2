using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// Any file-share script entry, read first for its object type.
/// </summary>
[DataContract, Serializable]
public class TypedModel
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }
}
