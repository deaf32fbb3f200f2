/*
 * Request body that names the disks to delete.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoDeleteDisksParams.
/// </summary>
[DataContract, Serializable]
public class DeleteDiskParams
{
    /// <summary>
    /// Each DiskIdentity gives a node id and a disk name, so disks on several nodes can be listed
    /// in one body.
    /// </summary>
    [DataMember(Name = "disks")]
    public System.Collections.Generic.IEnumerable<DiskIdentity> Disks { get; set; }
}
