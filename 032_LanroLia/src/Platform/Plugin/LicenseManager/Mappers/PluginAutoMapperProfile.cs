/*
 * Defines the AutoMapper mappings the plugin uses to turn storage-layer license types into its own
 * DTOs. Most map by matching property names; two members are mapped explicitly.
 */
#nullable disable

using AutoMapper;
using LanroLia.Platform.Plugin.LicenseManager.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage;

namespace LanroLia.Platform.Plugin.LicenseManager.Mappers
{
    public class PluginAutoMapperProfile : AutoMapper.Profile
    {
        #region constructor

        public PluginAutoMapperProfile() 
        {
            CreateMap<DtoLicenseApply, LicenseUpload>();
            CreateMap<LicenseActivateResult, DtoActivateLicenseOperationResult>();
            CreateMap<LicenseRemoveResult, DtoRemoveLicenseOperationResult>();
            // LicenseInstalled is the negation of LicenseNotInstalled, so a source value of false
            // maps to true.
            CreateMap<DtoStorageNodeLicense, DtoLicenseInfo>()
                .ForMember(s => s.LicenseInstalled, o => o.MapFrom(s => !s.LicenseNotInstalled));

            CreateMap<DtoLicenseType, DtoGeneralLicenseType>();
            // Both types are named DtoLicenseFlags, hence the full qualification; SwVsanAllowed is
            // filled from the source's SwVsanfAllowed.
            CreateMap<LanroLia.Storage.Management.DTO.DtoLicenseFlags, LanroLia.Platform.Plugin.LicenseManager.DTO.DtoLicenseFlags>()
                .ForMember(d => d.SwVsanAllowed, o => o.MapFrom(s => s.SwVsanfAllowed));
        }

        #endregion
    }
}
