/*
 * NFS share access as two host rules, one read-write and one read-only, each a HostsAccess with
 * its own mode and host list.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareAccessSettingsNFS.
/// </summary>
[DataContract, Serializable]
public class FileShareAccessSettingsNFS
{
    [DataMember(Name = "readWriteAccess")]
    public HostsAccess ReadWriteAccess { get; set; }

    [DataMember(Name = "readOnlyAccess")]
    public HostsAccess ReadOnlyAccess { get; set; }
}
