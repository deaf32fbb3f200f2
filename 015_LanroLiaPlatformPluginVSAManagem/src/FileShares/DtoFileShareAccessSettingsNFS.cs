/*
 * Describes NFS share access as two host-access sets, one granting read-write access and one
 * granting read-only access.
 */
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares
{
    [DataContract]
    public class DtoFileShareAccessSettingsNFS : DtoBase
    {
        public DtoHostsAccess ReadWriteAccess { get; set; }

        public DtoHostsAccess ReadOnlyAccess { get; set; }
    }
}
