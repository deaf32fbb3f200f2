using LanroLia.Common.Data.Model;
using System.Linq;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models
{
    [DataContract]
    public class UserInfo : ModelObject
    {
        [DataMember (Name="user_name")]
        public string name { get; set; }

        [DataMember (Name="role")]
        public RoleType role { get; set; }

        /// <summary>
        /// Copies only id, name and role, so no other access data leaves the service through whoami.
        /// </summary>
        public UserInfo(UserAccessData perms) : base(perms.Id)
        {
            this.name = perms.Name;
            this.role = perms.RolesLinkedToUser?.FirstOrDefault()?.RoleName ?? default;
        }
    }
}
