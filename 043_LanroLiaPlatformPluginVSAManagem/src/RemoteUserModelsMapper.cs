/*
 * Registers AutoMapper type maps that convert between the plugin's DTO models and the REST API's
 * user-management, access-management and volume models. Every map except the one from
 * DtoUserAccessEditContext is two-way through ReverseMap, so the same profile serves both requests
 * sent to the API and results read back from it. Members not named here are matched by name.
 */
using AutoMapper;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    public class RemoteUserModelsMapper: Profile
    {
        public RemoteUserModelsMapper()
        {
            // OriginSystem is ignored when building the DTO from the API context, so it is left
            // unset by this map and is not reported as unmapped when the configuration is
            // validated.
            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserCreationContext, DtoUserCreationContext>()
                .ForMember(d => d.OriginSystem, o => o.Ignore())
                .ReverseMap();

            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.PrivilegedUserCreationContext, DtoPrivilegedUserCreationContext>()
                .ReverseMap();

            #region Access 

            CreateMap<DtoAccessRole, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement.AccessRole>().ReverseMap();


            CreateMap<DtoAccessType, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement.AccessType>().ReverseMap();

 
            CreateMap<DtoPermissions, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement.Permissions>().ReverseMap();

            CreateMap<DtoUser, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.User>().ReverseMap();

            // DtoUserNode has maps to both User and UserNode, so the destination type given to Map
            // decides which model is built; with the reverse maps, either API model can produce a
            // DtoUserNode.
            CreateMap<DtoUserNode, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.User>().ReverseMap();
            CreateMap<DtoUserNode, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserNode>().ReverseMap();

            CreateMap<DtoAccessModifiersType, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessModifiersType>().ReverseMap();

            // Id is ignored on the API model, so mapping a DtoUserAccessData leaves the
            // destination's Id untouched.
            CreateMap<DtoUserAccessData, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserAccessData>()
                .IgnoreModelObjectProperties()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c=> c.Ignore())
                .ReverseMap();

            CreateMap<DtoUserIdentity, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserIdentity>().ReverseMap();

            CreateMap<DtoUserNodeIdentity, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserNodeIdentity>().ReverseMap();
            #endregion

            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserEditContext, DtoUserEditContext>()
                .ForMember(d => d.OriginSystem, o => o.Ignore())
                .ReverseMap();
            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.PrivilegedUserEditContext, DtoPrivilegedUserEditContext>()
                .ForMember(d => d.OriginSystem, o => o.Ignore())
                .ReverseMap();
            // This map is one-way: the resulting PrivilegedUserEditContext gets no new password,
            // email, username or full name from this map, and its UserIdentity is filled from the
            // DTO's User member.
            CreateMap<DtoUserAccessEditContext, RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.PrivilegedUserEditContext>()
                .ForMember(d => d.NewPassword, o => o.Ignore())
                .ForMember(d => d.Email, o => o.Ignore())
                .ForMember(d => d.Username, o => o.Ignore())
                .ForMember(d => d.FullName, o => o.Ignore())
                .ForMember(d => d.UserIdentity, o => o.MapFrom(s => s.User));

            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement.UserAccessEditContext, DtoUserAccessEditContext>().ReverseMap();

            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement.RoleType, DtoRoleType>().ReverseMap();

            #region Storage
            // Volume assignment parameters map both ways between the storage DTO and the API's
            // volume model.
            CreateMap<DtoAssignUserToVolumeParams, RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes.AssignUserToVolumeParams>().ReverseMap();

            #endregion
        }
    }
}
