/*
 * AutoMapper profile used by InitializeProviderEnv: the request model maps to the plugin DTO, and
 * plugin DTOs map to response models. Each CreateMap works one way only, so a reverse mapping
 * needs its own entry.
 */
using AutoMapper;
using LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models;
using LanroLia.Platform.Plugin.LicenseManager.DTO;
using LanroLia.DTO;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.Mappers
{
    public class ModelMappingProfile : Profile
    {
        public ModelMappingProfile()
        {
            CreateMap<LicenseApplyModel, DtoLicenseApply>();	
            CreateMap<DtoActivateLicenseOperationResult, ActivateLicenseOperationResultModel>();				
            CreateMap<DtoRemoveLicenseOperationResult, RemoveLicenseOperationResultModel>();		
            CreateMap<DtoLicenseInfo, LicenseInfoModel>();
            CreateMap<DtoLicenseType, GeneralLicenseType>();	
            CreateMap<DtoLicenseFlags, LicenseFlags>();	
        }			
    }	
}
