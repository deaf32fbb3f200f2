/*
 * Models an appliance configuration snapshot as one tree. The root holds a version string, lists
 * of file shares, pools, volumes, users and appliances, and one network section, and pools in turn
 * hold their disks. Every collection property and the network section start out non-null when
 * built with new, so code can call Add without creating them first. Each property goes to JSON
 * under the name given in its DataMember, so a property can be renamed in C# without changing the
 * JSON keys.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoApplianceConfiguration.
/// </summary>
[DataContract, Serializable]
public class ApplianceConfigurationModel
{
    /// <summary>
    /// Version string of the snapshot, passed through as text.
    /// </summary>
    [DataMember(Name = "version")]
    public string Version { get; set; }

    /// <summary>
    /// Starts empty for a model built with new; the same goes for the other lists and Network.
    /// </summary>
    [DataMember(Name = "fileShares")]
    public List<FileShareConfigurationModel> FileShares { get; set; } = new List<FileShareConfigurationModel>();

    [DataMember(Name = "pools")]
    public List<PoolConfigurationModel> Pools { get; set; } = new List<PoolConfigurationModel>();

    [DataMember(Name = "volumes")]
    public List<VolumeConfigurationModel> Volumes { get; set; } = new List<VolumeConfigurationModel>();

    [DataMember(Name = "users")]
    public List<UserConfigurationModel> Users { get; set; } = new List<UserConfigurationModel>();

    /// <summary>
    /// Unlike the other root members, this is a single object and not a list.
    /// </summary>
    [DataMember(Name = "network")]
    public NetworkConfigurationModel Network { get; set; } = new NetworkConfigurationModel();

    /// <summary>
    /// Nodes the snapshot refers to, each with an address and credentials.
    /// </summary>
    [DataMember(Name = "appliances")]
    public List<NodeConfigurationModel> Appliances { get; set; } = new List<NodeConfigurationModel>();
}

/// <summary>
/// REST forms of the Dto*Configuration items of a configuration snapshot.
/// </summary>
[DataContract, Serializable]
public class FileShareConfigurationModel
{
    /// <summary>
    /// One file share, keyed by its uid and not by its name.
    /// </summary>
    [DataMember(Name = "shareUid")]
    public string ShareUid { get; set; }

    /// <summary>
    /// FileShareType and FileShareState come from the FileServices namespace.
    /// </summary>
    [DataMember(Name = "type")]
    public FileShareType Type { get; set; }

    [DataMember(Name = "state")]
    public FileShareState State { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }
}

/// <summary>
/// A storage pool with its member disks.
/// </summary>
[DataContract, Serializable]
public class PoolConfigurationModel
{
    [DataMember(Name = "id")]
    public string Id { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }

    /// <summary>
    /// Starts empty for a new pool; each entry describes one disk.
    /// </summary>
    [DataMember(Name = "disks")]
    public List<DiskConfigurationModel> Disks { get; set; } = new List<DiskConfigurationModel>();
}

/// <summary>
/// A volume, named only by its id and name.
/// </summary>
[DataContract, Serializable]
public class VolumeConfigurationModel
{
    [DataMember(Name = "id")]
    public string Id { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }
}

/// <summary>
/// A physical disk as recorded in the snapshot.
/// </summary>
[DataContract, Serializable]
public class DiskConfigurationModel
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    /// <summary>
    /// The serial number is kept next to the name, so a disk can be matched by either.
    /// </summary>
    [DataMember(Name = "serial")]
    public string Serial { get; set; }

    [DataMember(Name = "mediaType")]
    public MediaType MediaType { get; set; }

    [DataMember(Name = "partitionUuid")]
    public string PartitionUuid { get; set; }

    /// <summary>
    /// A long, because sizes above about 2 GB do not fit in an int; for example 4 TB is
    /// 4000000000000.
    /// </summary>
    [DataMember(Name = "sizeBytes")]
    public long SizeBytes { get; set; }

    /// <summary>
    /// Slot number is text, not a number.
    /// </summary>
    [DataMember(Name = "slotNumber")]
    public string SlotNumber { get; set; }

    [DataMember(Name = "busProtocol")]
    public string BusProtocol { get; set; }
}

/// <summary>
/// An account and its role type.
/// </summary>
[DataContract, Serializable]
public class UserConfigurationModel
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    /// <summary>
    /// Password and PasswordHash are separate keys, so a snapshot can carry either one, both or
    /// neither.
    /// </summary>
    [DataMember(Name = "password")]
    public string Password { get; set; }

    [DataMember(Name = "passwordHash")]
    public string PasswordHash { get; set; }

    /// <summary>
    /// RoleType comes from the UserManagement.AccessManagement namespace.
    /// </summary>
    [DataMember(Name = "type")]
    public RoleType Type { get; set; }
}

/// <summary>
/// Host name and adapter roles of the appliance.
/// </summary>
[DataContract, Serializable]
public class NetworkConfigurationModel
{
    [DataMember(Name = "hostname")]
    public string Hostname { get; set; }

    [DataMember(Name = "adapters")]
    public List<AdapterConfigurationModel> Adapters { get; set; } = new List<AdapterConfigurationModel>();
}

/// <summary>
/// Only the adapter name and its role; addresses are not part of this item.
/// </summary>
[DataContract, Serializable]
public class AdapterConfigurationModel
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "role")]
    public NetworkAdapterRoleType Role { get; set; }
}

/// <summary>
/// Address and login of one appliance.
/// </summary>
[DataContract, Serializable]
public class NodeConfigurationModel
{
    /// <summary>
    /// The C# name is IPaddress, while the JSON key stays "ipAddress".
    /// </summary>
    [DataMember(Name = "ipAddress")]
    public string IPaddress { get; set; }

    [DataMember(Name = "user")]
    public string User { get; set; }

    [DataMember(Name = "password")]
    public string Password { get; set; }
}
