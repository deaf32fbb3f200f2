using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// Sets the host name in the SMB configuration.
/// </summary>
[DataContract, Serializable]
public class FileShareEditSmbConfigParams
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "hostname")]
    public string Hostname { get; set; }
}
