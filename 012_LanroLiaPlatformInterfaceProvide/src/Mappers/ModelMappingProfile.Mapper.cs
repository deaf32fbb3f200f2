using AutoMapper;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Mappers
{
    /// <summary>
    /// Класс используется для мапинга моделей на интерфейсе к DTO объектам
    /// </summary>
    public partial class ModelMappingProfile : Profile
    {
        #region public and internal

        #endregion

        #region private
        /// <summary>
        /// Static, so every ModelMappingProfile instance shares one mapper; `new` hides any
        /// inherited member named Mapper.
        /// </summary>
        private new static IMapper Mapper { get; set; }
        #endregion
    }
}
