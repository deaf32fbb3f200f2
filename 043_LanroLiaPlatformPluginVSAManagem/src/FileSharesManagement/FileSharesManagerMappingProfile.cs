/*
 * An AutoMapper profile that converts between the plugin's file-share DTOs, the REST request and
 * response models of the file-service interface, and the persisted file-share records. Outgoing
 * maps turn each parameter DTO into a REST request and give it a fixed ObjectType string that
 * names the operation and its version. Incoming maps copy REST results back into DTOs. Base-type
 * maps marked IncludeAllDerived pass their settings on to the NFS and SMB maps, and a source
 * declared as the base type is handled by the map for its actual derived type. The constructor
 * builds every map, with the persistence-related ones added by a private helper.
 */
using System.Collections.Generic;
using System.Linq;
using PluginPersist.Entities;
using AutoMapper;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using RestApi = RENVITEC.InterfaceProvider.Rest.Api.Models;
using RestFileServices = RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

namespace LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement
{
    internal class FileSharesManagerMappingProfile : Profile
    {
        public FileSharesManagerMappingProfile()
        {
            // Only the login fields are renamed (Login to UserName, NewLogin to NewUserName). Id
            // is ignored, so the mapping never writes the request id.
            CreateMap<DtoFileShareUserChangeParams, RestFileServices.FileShareUserRenameParams>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ObjectType, c => c.MapFrom(s => "rename_file_share_user.1.0"))
                .ForMember(d => d.NewUserName, c => c.MapFrom(s => s.NewLogin))
                .ForMember(d => d.UserName, c => c.MapFrom(s => s.Login))
                ;

            CreateMap<DtoFileShareUserRemoveParams, RestFileServices.FileShareUserRemoveParams>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ObjectType, c => c.MapFrom(s => "delete_file_share_user.1.0"))
                .ForMember(d => d.UserName, c => c.MapFrom(s => s.Login))
                ;


            // These two map a derived DTO onto its base type, copying the shared members by name.
            CreateMap<DtoFileShareInfoNFS, DtoFileShareInfo>();
            CreateMap<DtoFileShareInfoSMB, DtoFileShareInfo>();
            // This flattens the nested User into UserLogin, NodeId and FullName. UserRole becomes
            // Administrator only if a linked role has RoleName GlobalAdministrator. If
            // RolesLinkedToUser is null, the expression gives null == true, which is false, so the
            // result is User. Each element is cast to DtoAccessRole<DtoRoleType>, so an element of
            // another type throws InvalidCastException.
            CreateMap<DtoUserAccessData, DtoUserInfoSMB>()
                .IgnoreDtoBaseProperties()
                .ForMember(d => d.UserLogin, c => c.MapFrom(s => s.User.Name))
                .ForMember(d => d.NodeId, c => c.MapFrom(s => s.User.NodeId))
                .ForMember(d => d.FullName, c => c.MapFrom(s => s.User.FullName))
                .ForMember(d => d.UserRole, c => c.MapFrom((s, d) =>
                    s.RolesLinkedToUser?.Any(r => ((DtoAccessRole<DtoRoleType>)r).RoleName == DtoRoleType.GlobalAdministrator) == true ? DtoUserRoleSMB.Administrator : DtoUserRoleSMB.User
                ))
                ;


            // ObjectType is ignored only on this base map because the NFS and SMB maps below set
            // it. For example, a DtoFileShareCreateParamsNFS typed as the base class is sent
            // through the NFS map and gets "create_file_share_nfs.1.0".
            CreateMap<DtoFileShareCreateParams, RestFileServices.FileShareCreateParams>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .IncludeAllDerived()
                .ForMember(d => d.ObjectType, c => c.Ignore())
                ;

            // This inherits the base map's Id ignore through IncludeAllDerived and replaces the
            // base ObjectType ignore with its own value.
            CreateMap<DtoFileShareCreateParamsNFS, RestFileServices.FileShareCreateParamsNFS>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ObjectType, c => c.MapFrom(s => "create_file_share_nfs.1.0"))
                ;

            CreateMap<DtoFileShareCreateParamsSMB, RestFileServices.FileShareCreateParamsSMB>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ObjectType, c => c.MapFrom(s => "create_file_share_smb.1.0"))
                ;


            // This follows the same pattern as the create maps. The NFS and SMB update maps below
            // supply the ObjectType that is left empty here.
            CreateMap<DtoFileShareUpdateParams, RestFileServices.FileShareUpdateParams>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.ObjectType, c => c.Ignore())
                .ForMember(d => d.Id, c => c.Ignore())
                .IncludeAllDerived()
                ;

            CreateMap<DtoFileShareUpdateParamsNFS, RestFileServices.FileShareUpdateParamsNFS>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ObjectType, c => c.MapFrom(s => "file_share_update_settings_nfs.1.0"))
                ;

            CreateMap<DtoFileShareUpdateParamsSMB, RestFileServices.FileShareUpdateParamsSMB>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ObjectType, c => c.MapFrom(s => "file_share_update_settings_smb.1.0"))
                ;


            // Delete and reservation requests have no derived variants, so each sets its
            // ObjectType directly.
            CreateMap<DtoFileShareDeleteParams, RestFileServices.FileShareDeleteParams>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ObjectType, c => c.MapFrom(s => "delete_file_share.1.0"))
                ;

            CreateMap<DtoFileShareReservationDeleteParams, RestFileServices.FileShareReservationDeleteParams>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ObjectType, c => c.MapFrom(s => "delete_file_share_reservation.1.0"))
                ;

            CreateMap<DtoFileShareReservationParams, RestFileServices.FileShareReservationParams>()
                .IgnoreModelObjectNameProperty()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ObjectType, c => c.MapFrom(s => "reserve_file_share.1.0"))
                ;


            // These are the response direction, from REST models to DTOs.
            CreateMap<RestFileServices.UserInfoSMB, DtoUserInfoSMB>().IgnoreDtoBaseProperties();
            CreateMap<RestFileServices.FileShareReservationInfo, DtoFileShareReservationInfo>().IgnoreDtoBaseProperties();

            // With IncludeAllDerived, a REST FileShareInfo instance that is really SMB or NFS is
            // mapped to the matching DTO subtype by the next two maps, so its access settings are
            // not lost.
            CreateMap<RestFileServices.FileShareInfo, DtoFileShareInfo>().IgnoreDtoBaseProperties().IncludeAllDerived();
            CreateMap<RestFileServices.FileShareInfoSMB, DtoFileShareInfoSMB>();
            CreateMap<RestFileServices.FileShareInfoNFS, DtoFileShareInfoNFS>();

            CreateMap<RestFileServices.FileShareLocalInfo, DtoFileShareLocalInfo>().IgnoreDtoBaseProperties();

            CreateMap<RestFileServices.FileShareDefaults, DtoFileShareDefaults>().IgnoreDtoBaseProperties();


            CreateMap<DtoFileShareType, RestApi.FileServices.FileShareType>().ReverseMap();

            // ReverseMap returns the reverse expression, so this IgnoreDtoBaseProperties call
            // applies only to the REST-to-DTO direction.
            CreateMap<DtoHostsAccess, RestFileServices.HostsAccess>().ReverseMap().IgnoreDtoBaseProperties();

            CreateMap<DtoHostsAccessMode, RestFileServices.HostsAccessMode>().ReverseMap();


            // Here too, the trailing IgnoreDtoBaseProperties configures only the reversed map,
            // from the REST access settings to the DTO.
            CreateMap<DtoFileShareAccessSettingsNFS, RestFileServices.FileShareAccessSettingsNFS>().ReverseMap().IgnoreDtoBaseProperties();
            CreateMap<DtoFileShareAccessSettingsSMB, RestFileServices.FileShareAccessSettingsSMB>().ReverseMap().IgnoreDtoBaseProperties();

            CreateMap<DtoPermissionSMB, RestFileServices.PermissionSMB>().ReverseMap().IgnoreDtoBaseProperties();

            CreateMap<DtoUserRoleSMB, RestFileServices.UserRoleSMB>().ReverseMap();

            CreateMap<DtoUserAccessLevelSMB, RestFileServices.UserAccessLevelSMB>().ReverseMap();


            CreateMap<DtoFileShareState, RestFileServices.FileShareState>().ReverseMap();

            // This adds the persistence-related maps to the same profile.
            CreateFileSharesPersistenceMappers();
        }

        /// <summary>
        /// This builds info DTOs from persisted records and from local share info, which do not
        /// hold node, volume, path, owner or capacity data.
        /// </summary>
        private void CreateFileSharesPersistenceMappers()
        {
            // ShareUid, Name, Type and State are renamed into the info fields. Members the record
            // lacks are set to empty strings or an empty NetworkPath list rather than null, and
            // the capacity fields are left at their defaults. In the reverse map, Id and Uid are
            // ignored, so mapping an info DTO back into a DtoFileShare never overwrites them.
            CreateMap<DtoFileShare, DtoFileShareInfo>()
                .IncludeAllDerived()
                .IgnoreDtoBaseProperties()
                .ForMember(d => d.FileShareUid, c => c.MapFrom(s => s.ShareUid))
                .ForMember(d => d.FileShareName, c => c.MapFrom(s => s.Name))
                .ForMember(d => d.FileShareType, c => c.MapFrom(s => s.Type))
                .ForMember(d => d.FileShareState, c => c.MapFrom(s => s.State))
                .ForMember(d => d.NodeId, c => c.MapFrom(s => string.Empty))
                .ForMember(d => d.VolumeName, c => c.MapFrom(s => string.Empty))
                .ForMember(d => d.PathOnVolume, c => c.MapFrom(s => string.Empty))
                .ForMember(d => d.NetworkPath, c => c.MapFrom(s => new List<string>()))
                .ForMember(d => d.Owner, c => c.MapFrom(s => string.Empty))
                .ForMember(d => d.UsedCapacityBytes, c => c.Ignore())
                .ForMember(d => d.FreeCapacityBytes, c => c.Ignore())
                .ForMember(d => d.VolumeId, c => c.MapFrom(s => string.Empty))
                .ReverseMap()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.Uid, c => c.Ignore())
                ;

            // This receives the base settings through IncludeAllDerived. AccessSettings is always
            // a new, default-constructed object here and is not copied from the source.
            CreateMap<DtoFileShare, DtoFileShareInfoSMB>()
                .ForMember(d => d.AccessSettings, c => c.MapFrom(s => new DtoFileShareAccessSettingsSMB()))
                ;

            CreateMap<DtoFileShare, DtoFileShareInfoNFS>()
                .ForMember(d => d.AccessSettings, c => c.MapFrom(s => new DtoFileShareAccessSettingsNFS()))
                ;

            // FileShareState and both capacity fields are left unmapped. NetworkPath and VolumeId
            // get empty values, and all other members are copied by name.
            CreateMap<DtoFileShareLocalInfo, DtoFileShareInfo>()
                .IncludeAllDerived()
                .ForMember(d => d.FileShareState, c => c.Ignore())
                .ForMember(d => d.FreeCapacityBytes, c => c.Ignore())
                .ForMember(d => d.UsedCapacityBytes, c => c.Ignore())
                .ForMember(d => d.NetworkPath, c => c.MapFrom(s => new List<string>()))
                .ForMember(d => d.VolumeId, c => c.MapFrom(s => string.Empty))
                ;

            // As with the persisted-record maps, the NFS and SMB subtypes get fresh default access
            // settings.
            CreateMap<DtoFileShareLocalInfo, DtoFileShareInfoNFS>()
                .ForMember(d => d.AccessSettings, c => c.MapFrom(s => new DtoFileShareAccessSettingsNFS()))
                ;

            CreateMap<DtoFileShareLocalInfo, DtoFileShareInfoSMB>()
                .ForMember(d => d.AccessSettings, c => c.MapFrom(s => new DtoFileShareAccessSettingsSMB()))
                ;


            // These give two-way conversions between the DTO and persistence enums for state and
            // type.
            CreateMap<DtoFileShareState, DtoPersistFileShareState>().ReverseMap();
            CreateMap<DtoFileShareType, DtoPersistFileShareType>().ReverseMap();
        }
    }
}
