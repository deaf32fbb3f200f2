/*
 * Registers AutoMapper maps for file shares: create, update, delete and reservation parameters go
 * from REST API models to plugin DTOs, info types go from DTOs to models with a fixed ObjectType
 * tag, and enum and access-setting types map both ways. A generic converter turns a DtoList into a
 * ModelCollection, using a subclass found in the destination model's assembly when one exists.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using LanroLia.DTO;
using AutoMapper;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Utils;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
using LanroLia.Platform.InterfaceProvider.Widgets.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Mappers
{
	public partial class ModelMappingProfile : Profile
	{
		private void CreateFileSharesMappers()
		{
			// IncludeAllDerived makes every map between types derived from these two also skip Id
			// and Name, unless that map configures them itself.
			CreateMap<DtoBase, ShortModelObject>()
				.IncludeAllDerived()
				.ForMember(d => d.Id, c => c.Ignore())
				.ForMember(d => d.Name, c => c.Ignore());

			CreateMap<DtoFinalState<int>, CodeResult>()
				.ForMember(d => d.StatusCode, c => c.MapFrom(s => s.State));

			// IncludeAllDerived lets the NFS and SMB maps below inherit the ignored DtoBase
			// properties without repeating the call.
			CreateMap<FileShareCreateParams, DtoFileShareCreateParams>()
				.IncludeAllDerived()
				.IgnoreDtoBaseProperties();

			CreateMap<FileShareCreateParamsNFS, DtoFileShareCreateParamsNFS>();

			CreateMap<FileShareCreateParamsSMB, DtoFileShareCreateParamsSMB>();

			CreateMap<FileShareUpdateParams, DtoFileShareUpdateParams>()
				.IncludeAllDerived()
				.IgnoreDtoBaseProperties();

			CreateMap<FileShareUpdateParamsNFS, DtoFileShareUpdateParamsNFS>();

			CreateMap<FileShareUpdateParamsSMB, DtoFileShareUpdateParamsSMB>();

			CreateMap<FileShareDeleteParams, DtoFileShareDeleteParams>()
				.IgnoreDtoBaseProperties();

			CreateMap<FileShareReservationDeleteParams, DtoFileShareReservationDeleteParams>()
				.IgnoreDtoBaseProperties();

			CreateMap<FileShareReservationParams, DtoFileShareReservationParams>()
				.IgnoreDtoBaseProperties();

			// ObjectType is filled with a constant tag, not read from the source object.
			CreateMap<DtoUserInfoSMB, UserInfoSMB>()
				.ForMember(d => d.ObjectType, c => c.MapFrom(s => "smb_user_info.1.0"));
			CreateMap<DtoFileShareReservationInfo, FileShareReservationInfo>()
				.ForMember(d => d.ObjectType, c => c.MapFrom(s => "file_share_reservation_info.1.0"));

			// The derived SMB and NFS maps below set their own ObjectType, so those objects get
			// the more specific tag.
			CreateMap<DtoFileShareInfo, FileShareInfo>()
				.IncludeAllDerived()
				.ForMember(d => d.ObjectType, c => c.MapFrom(s => "file_share_info.1.0"));

			CreateMap<DtoFileShareInfoSMB, FileShareInfoSMB>()
				.ForMember(d => d.ObjectType, c => c.MapFrom(s => "file_share_info_smb.1.0"));
			CreateMap<DtoFileShareInfoNFS, FileShareInfoNFS>()
				.ForMember(d => d.ObjectType, c => c.MapFrom(s => "file_share_info_nfs.1.0"));
			
			CreateMap<DtoFileShareDefaults, FileShareDefaults>();

			CreateMap<DtoFileShareType, FileShareType>().ReverseMap();
			// Because IgnoreDtoBaseProperties follows ReverseMap, it applies only to the reverse
			// map, from HostsAccess to the DTO.
			CreateMap<DtoHostsAccess, HostsAccess>()
				.ReverseMap()
				.IgnoreDtoBaseProperties();
			CreateMap<DtoHostsAccessMode, HostsAccessMode>().ReverseMap();
			CreateMap<DtoFileShareAccessSettingsNFS, FileShareAccessSettingsNFS>()
				.ReverseMap()
				.IgnoreDtoBaseProperties();
			CreateMap<DtoFileShareAccessSettingsSMB, FileShareAccessSettingsSMB>()
				.ReverseMap()
				.IgnoreDtoBaseProperties();
			CreateMap<DtoPermissionSMB, PermissionSMB>()
				.ReverseMap()
				.IgnoreDtoBaseProperties();

			CreateMap<DtoUserRoleSMB, UserRoleSMB>().ReverseMap();
			CreateMap<DtoUserAccessLevelSMB, UserAccessLevelSMB>().ReverseMap();
			
			CreateMap<DtoFileShareState, FileShareState>().ReverseMap();
		}

		private sealed class DtoListToModelCollectionConverter<TSource, TDestination> : ITypeConverter<DtoList<TSource>, ModelCollection<TDestination>> where TSource : DtoBase where TDestination : ModelObject
		{
			/// <summary>
			/// The reflection scan runs once for each closed TSource and TDestination pair; it
			/// yields null when no subclass exists, and the first one GetTypes lists when there are
			/// several.
			/// </summary>
			private static readonly Lazy<Type> s_destType = new Lazy<Type>(() =>
			{
				var types = FindAllDerivedTypes<ModelCollection<TDestination>>(typeof(TDestination).Assembly);
				return types.Count > 0 ? types[0] : null;
			});


			public ModelCollection<TDestination> Convert(DtoList<TSource> source, ModelCollection<TDestination> destination, ResolutionContext context)
			{
				// A found subclass replaces any destination instance passed in.
				if (s_destType.Value != null)
				{
					destination = Activator.CreateInstance(s_destType.Value) as ModelCollection<TDestination>;
				}

				// With no subclass and no existing destination, the plain base collection is
				// created.
				if (destination == null)
				{
					destination = new ModelCollection<TDestination>();
				}

				// Items are mapped through the context's mapper, so element maps registered
				// elsewhere apply, and any earlier Members are replaced.
				destination.Members = context.Mapper.Map<List<TDestination>>(source.Items);

				return destination;
			}

			/// <summary>
			/// Returns every type in the assembly assignable to T, leaving out T itself.
			/// </summary>
			public static List<Type> FindAllDerivedTypes<T>(System.Reflection.Assembly assembly)
			{
				var derivedType = typeof(T);
				return
					assembly
						.GetTypes()
						.Where(t =>
							t != derivedType &&
							derivedType.IsAssignableFrom(t)
						).ToList();
			}
		}
	}
}
