/*
 * AutoMapper maps between REST API models and the plugin's DTOs in the directions the calls need.
 * Request params and edit contexts map only from model to DTO, and results only from DTO to model.
 * Identities, roles, permissions and enums map both ways through ReverseMap. A type pair with no
 * map in this profile or another fails when mapped, so each new model sent to or read from the
 * plugin needs an entry.
 */
using AutoMapper;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Mappers
{
    /// <summary>
    /// The map groups the constructor of ModelMappingProfile registers: users and their access,
    /// VTL devices and tapes, appliance configuration. Members map by name.
    /// </summary>
    public partial class ModelMappingProfile
    {
        private void CreateUserManagementMappers()
        {
            CreateMap<UserCreationContext, DtoUserCreationContext>();
            CreateMap<PrivilegedUserCreationContext, DtoPrivilegedUserCreationContext>();
            CreateMap<UserEditContext, DtoUserEditContext>();
            CreateMap<PrivilegedUserEditContext, DtoPrivilegedUserEditContext>();
            CreateMap<UserAccessEditContext, DtoUserAccessEditContext>();
            CreateMap<SetUserSshParams, DtoSetUserSshParams>();
            // ReverseMap also registers the DTO-to-model direction, so identities travel both to
            // and from the plugin.
            CreateMap<DtoUserIdentity, UserIdentity>().ReverseMap();
            CreateMap<DtoUserNodeIdentity, UserNodeIdentity>().ReverseMap();
            // A plain UserIdentity also maps to the node identity DTO, in one direction only.
            CreateMap<UserIdentity, DtoUserNodeIdentity>();
            CreateMap<DtoUserNode, User>();
            // The row's own id and name are its user's (whoAmI answers them).
            CreateMap<DtoUserAccessData, UserAccessData>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.User.Id))
                .ForMember(d => d.Name, o => o.MapFrom(s => s.User.Name));
            // Roles and permissions map both ways; GetRoles and GetPermissions use the
            // DTO-to-model direction.
            CreateMap<DtoAccessRole, AccessRole>().ReverseMap();
            CreateMap<DtoPermissions, Permissions>().ReverseMap();
            CreateMap<DtoRoleType, RoleType>().ReverseMap();
            CreateMap<DtoAccessType, AccessType>().ReverseMap();
        }

        private void CreateVTLDevicesMapper()
        {
            CreateMap<DtoVTLDevice, VTLDeviceModel>();
            CreateMap<DtoVTLTape, VTLTape>();
            CreateMap<DtoVTLDeviceSlots, VTLDeviceSlots>();
            CreateMap<CreateVTLDeviceParams, DtoCreateVTLDeviceParams>();
            CreateMap<DeleteVTLDeviceParams, DtoDeleteVTLDeviceParams>();
            CreateMap<AddVTLTapeParams, DtoAddVTLTapeParams>();
            CreateMap<MoveVTLTapeParams, DtoMoveVTLTapeParams>();
            CreateMap<WriteProtectTapeParams, DtoWriteProtectTapeParams>();
            CreateMap<DeleteVtlTapesParams, DtoDeleteVtlTapesParams>();
            // These two map REST info objects to other REST params. A caller can turn them into
            // params first and then into DTOs through the maps above.
            CreateMap<MoveVTLTapeInfo, MoveVTLTapeParams>();
            CreateMap<WriteProtectTapeInfo, WriteProtectTapeParams>();
        }

        private void CreateApplianceConfigurationMappers()
        {
            CreateMap<DtoApplainceConfigurationResponse, ApplainceConfigurationResponseModel>();
        }
    }
}
