/*
 * Request body for creating a virtual volume. It carries the name, the backing volume ID, the size
 * in bytes, the cache mode and cache size, flags for a VMFS datastore and MPIO, and one
 * StorageNodeParams entry for each node listed.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

[DataContract, Serializable]
public class VirtualVolumeCreateParams
{
    [DataMember(Name = "name")] public string Name { get; set; }

    [DataMember(Name = "volumeId")] public string VolumeId { get; set; }

    [DataMember(Name = "size_bytes")] public long SizeBytes { get; set; }

    [DataMember(Name = "nodes")] public StorageNodeParams[] Nodes { get; set; }

    [DataMember(Name = "cache_mode")] public CacheMode CacheMode { get; set; }

    /// <summary>
    /// The JSON field is "cache_size", while the property name gives megabytes as the unit; the
    /// volume size, by contrast, is in bytes.
    /// </summary>
    [DataMember(Name = "cache_size")] public long CacheSizeMb { get; set; }

    [DataMember(Name = "createVmfsDatastore")]
    public bool CreateVmfsDatastore { get; set; }

    [DataMember(Name = "mpio")]
    public bool MPIO { get; set; }
}

/// <summary>
/// Per-node entry holding the node ID, an integer priority, a volume ID and an EditStorageNodeType.
/// </summary>
[DataContract, Serializable]
public class StorageNodeParams
{
    [DataMember(Name = "node_id")]
    public string NodeId { get; set; }

    [DataMember(Name = "priority")]
    public int Priority { get; set; }

    [DataMember(Name = "volume_id")]
    public string VolumeId { get; set; }

    [DataMember(Name = "type")]
    public EditStorageNodeType Type { get; set; }
}
