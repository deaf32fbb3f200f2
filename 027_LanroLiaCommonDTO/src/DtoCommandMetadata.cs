using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO;

/// <summary>
/// The transfer form of a command's metadata: its parameters and its caller.
/// </summary>
[DataContract]
public class DtoCommandMetadata : DtoBase
{
    [DataMember]
    public List<DtoNamedParameter> MetadataCollection { get; set; }

    [DataMember]
    public string CallerId { get; set; }

    [DataMember]
    public string CallerName { get; set; }
}
