/*
 * Carries SMB share access settings: per-user permission entries, each pairing a login with an
 * access level, plus a guest access level and a browseable flag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares
{
    [DataContract]
    public class DtoFileShareAccessSettingsSMB : DtoBase
    {
        public IEnumerable<DtoPermissionSMB> UsersAccess { get; set; }

        public DtoUserAccessLevelSMB GuestAccess { get; set; }

        /// <summary>
        /// A bool defaults to false, so a share is not browseable unless this is set.
        /// </summary>
        public bool IsBrowseable { get; set; }
    }

    [DataContract]
    public class DtoPermissionSMB : DtoBase
    {
        public string UserLogin { get; set; }

        public DtoUserAccessLevelSMB AccessLevel { get; set; }
    }
}
