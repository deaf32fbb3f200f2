/*
 * Lists the available file share types, each written by name, for example ["SMB", "NFS"].
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareDefaults.
/// </summary>
[DataContract, Serializable]
public class FileShareDefaults
{
    [DataMember(Name = "availableFileShareTypes")]
    public IEnumerable<FileShareType> AvailableFileShareTypes { get; set; }
}
