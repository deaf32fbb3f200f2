/*
 * Defines the AutoMapper maps between the plugin's user-management DTOs and the account and
 * role-based access control types. Creation and edit contexts go from DTOs into the domain types.
 * Users, roles, groups, permissions and access data go from domain types back into DTOs.
 * Identities are mapped both ways as separate maps.
 */
using AccountProvider.Models;
using AutoMapper;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration;
using LanroLia.Storage.Management.NetworkManagement;
using UserManagement.DTO;
using User = LanroLia.Platform.Plugin.VSAManagement.UserManagement.User;

namespace LanroLia.Platform.Plugin.VSAManagement.Mappers {
    public partial class PluginAutoMapperProfile {
        private void CreateUserManagementMappers() {
            CreateMap<DtoUserCreationContext, UserCreationContext>();
            // GroupsToInclude is handed to IgnoreMember instead of being matched from the DTO, so
            // any value for it comes from code outside this map. The two edit-context maps below
            // do the same with GroupsToExclude.
            CreateMap<DtoPrivilegedUserCreationContext, PrivilegedUserCreationContext>()
                .IgnoreMember(p => p.GroupsToInclude);

            CreateMap<IUserIdentity, DtoUserIdentity>();
            CreateMap<IUserIdentity, DtoUserNodeIdentity>();
            // ConstructUsing(p => p) returns the source DtoUserIdentity itself as the
            // IUserIdentity result, so no new object or interface proxy is created. The
            // DtoUserNodeIdentity map below works the same way.
            CreateMap<DtoUserIdentity, IUserIdentity>().ConstructUsing(p => p);
            CreateMap<DtoUserNodeIdentity, IUserIdentity>()
                .ConstructUsing(p => p);

            CreateMap<DtoAccessModifiersType, RoleBasedAccessControlProvider.AccessModifiersType>()
                .ReverseMap();

            CreateMap<UserAccessData, DtoUserAccessData>();

            CreateMap<AccessRole, DtoAccessRole>()
                .ForMember(p => p.RoleName, c => c.MapFrom(s => s.Role.ToString()));
            CreateMap<IAccessGroup, DtoAccessGroup>();
            CreateMap<User, DtoUser>();
            // NodeId and NodeName are handed to IgnoreMember, unlike the plain User-to-DtoUser map
            // above, so their values must come from outside this map.
            CreateMap<User, DtoUserNode>()
                .IgnoreMember(p => p.NodeId)
                .IgnoreMember(p => p.NodeName);

            CreateMap<Permissions, DtoPermissions>();
            CreateMap<AccessType, DtoAccessType>();

            CreateMap<DtoUserEditContext, UserEditContext>();
            CreateMap<DtoPrivilegedUserEditContext, PrivilegedUserEditContext>()
                .IgnoreMember(p => p.GroupsToInclude)
                .IgnoreMember(p => p.GroupsToExclude);

            CreateMap<DtoRoleType, RoleType>();
            CreateMap<DtoUserAccessEditContext, UserAccessEditContext>()
                .IgnoreMember(p => p.GroupsToInclude)
                .IgnoreMember(p => p.GroupsToExclude);

            CreateMap<DtoGroupEditContext, GroupEditContext>();
        }
    }
}
