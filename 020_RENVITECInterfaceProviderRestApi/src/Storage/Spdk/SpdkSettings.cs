/*
 * SPDK runtime settings: CPU masks kept as text, memory size and buffer pool counts.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Spdk;

/// <summary>
/// REST form of DtoSpdkSettings.
/// </summary>
[DataContract, Serializable]
public class SpdkSettings
{
    /// <summary>
    /// The three masks are strings, passed through as given and not parsed here.
    /// </summary>
    [DataMember(Name = "cpuMask")]
    public string CpuMask { get; set; }

    [DataMember(Name = "pollingCpuMask")]
    public string PollingCpuMask { get; set; }

    [DataMember(Name = "ftlCpuMask")]
    public string FtlCpuMask { get; set; }

    /// <summary>
    /// Megabytes, so 2 GB is 2048.
    /// </summary>
    [DataMember(Name = "allocatedMemoryMb")]
    public long AllocatedMemoryMb { get; set; }

    /// <summary>
    /// Counts, not byte sizes; long, so values above the int range still fit.
    /// </summary>
    [DataMember(Name = "bufferLargePoolCount")]
    public long BufferLargePoolCount { get; set; }

    [DataMember(Name = "ioBufferSmallPoolCount")]
    public long IoBufferSmallPoolCount { get; set; }
}
