/*
 * Derives from ModelDtoMapper and adds only an empty constructor, so all of its mapping behaviour
 * comes from the base class.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Appliance;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO.Appliance;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.TypeMappers
{
    public class UpdateAvailabilityMapper : ModelDtoMapper
    {
        public UpdateAvailabilityMapper()
        {
        }
    }
}
