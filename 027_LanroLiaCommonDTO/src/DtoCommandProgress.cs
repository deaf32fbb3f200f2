using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO;

/// <summary>
/// The transfer form of a command's progress.
/// </summary>
[DataContract]
public class DtoCommandProgress : DtoBase
{
    [DataMember]
    public uint PercentComplete { get; set; }

    [DataMember]
    public string CurrentOperation { get; set; }

    [DataMember]
    public int Step { get; set; }
}
