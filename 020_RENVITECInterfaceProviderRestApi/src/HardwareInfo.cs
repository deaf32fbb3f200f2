/*
 * Memory size in bytes as a long and a CPU value as an int; the JSON key for the latter is "cPU".
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoHardwareInfo.
/// </summary>
[DataContract, Serializable]
public class HardwareInfo
{
    [DataMember(Name = "memorySizeBytes")]
    public long MemorySizeBytes { get; set; }

    [DataMember(Name = "cPU")]
    public int CPU { get; set; }
}
