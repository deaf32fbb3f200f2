/*
 * Describes a block device by name; the size fields come from the JSON read by GetBDevs.
 */
using System.Runtime.Serialization;
using Spdk.Client.Interfaces;

namespace Spdk.Client.Models;

[DataContract]
public class BDev : IBDev
{
    public string Name { get; set; }
    [DataMember(Name = "product_name")] public string ProductName { get; set; }
    [DataMember(Name = "uuid")] public string Uuid { get; set; }
    [DataMember(Name = "block_size")] public long BlockSize { get; set; }
    [DataMember(Name = "num_blocks")] public long NumBlocks { get; set; }
    /// <summary>
    /// Computed in float and then widened. For example, 512-byte blocks × 2048 blocks = 1,048,576
    /// bytes; divided by 1024 and by 1024 again, that gives 1.0.
    /// </summary>
    public double SizeInMb => BlockSize * NumBlocks / 1024f / 1024f;

    public BDev(string name)
    {
        Name = name;
    }
}
