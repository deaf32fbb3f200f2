/*
 * Defines an AutoMapper profile that converts between the REST API's user-management models and
 * the plugin's Dto types. Most pairs use ReverseMap, so they convert in both directions. A few
 * maps ignore members the source side has no value for. Once the profile is registered with a
 * mapper configuration, these maps are available through that mapper, and the profile keeps no
 * other state.
 */
using AutoMapper; 
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserControllers
{
    public class RemoteUserModelsMapper : Profile
    {
        public RemoteUserModelsMapper()
        {
            //User and AccessManagement 
            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserCreationContext, DtoUserCreationContext>()
                .ForMember(d => d.OriginSystem, o => o.Ignore()).ReverseMap();
            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.PrivilegedUserCreationContext, DtoPrivilegedUserCreationContext>().ReverseMap();
            CreateMap<DtoAccessRole, AccessRole>().ReverseMap();
            CreateMap<DtoAccessType, AccessType>().ReverseMap();
            CreateMap<DtoPermissions, Permissions>().ReverseMap();
            CreateMap<DtoUser, global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.User>().ReverseMap();
            // DtoUserNode maps to both User and UserNode, and the destination type requested in
            // the Map call selects which of the two maps is used.
            CreateMap<DtoUserNode, global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.User>().ReverseMap();
            CreateMap<DtoUserNode, global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserNode>().ReverseMap();
            CreateMap<DtoAccessModifiersType, global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessModifiersType>().ReverseMap();

            // Id is ignored on the API model, so it keeps its default when the model is mapped
            // from the Dto.
            CreateMap<DtoUserAccessData, global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserAccessData>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore()).ReverseMap();
            CreateMap<DtoUserIdentity, global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserIdentity>().ReverseMap();
            CreateMap<DtoUserNodeIdentity, global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserNodeIdentity>().ReverseMap();
            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserEditContext, DtoUserEditContext>()
                .ForMember(d => d.OriginSystem, o => o.Ignore()).ReverseMap();
            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.PrivilegedUserEditContext, DtoPrivilegedUserEditContext>()
                .ForMember(d => d.OriginSystem, o => o.Ignore()).ReverseMap();

            // This map runs one way only, because it has no ReverseMap. Password, email, username
            // and full name are left unset because an access edit carries none of them.
            // UserIdentity is filled explicitly from the source's User member, since the two names
            // differ and would not be paired by name.
            CreateMap<DtoUserAccessEditContext, global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.PrivilegedUserEditContext>()
                .ForMember(d => d.NewPassword, o => o.Ignore())
                .ForMember(d => d.Email, o => o.Ignore())
                .ForMember(d => d.Username, o => o.Ignore())
                .ForMember(d => d.FullName, o => o.Ignore())
                .ForMember(d => d.UserIdentity, opts => opts.MapFrom(s => s.User));
            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement.UserAccessEditContext, DtoUserAccessEditContext>()
                .ReverseMap();
            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement.RoleType, DtoRoleType>().ReverseMap();
            // Storage volume-assignment parameters are also mapped in both directions, even though
            // they are outside the user-management model namespaces.
            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoAssignUserToVolumeParams, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes.AssignUserToVolumeParams>().ReverseMap();
        }
    }
}
