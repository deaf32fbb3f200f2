/*
 * Registers the task-related model mappers on a ComponentsModelMapper by chaining BindModelMapper
 * calls, each returning the mapper for the next call.
 */
using LanroLia.Common.InterfaceProvider.Rest.Mappers;
using LanroLia.Common.Data.Model.Mapper;

namespace LanroLia.Common.InterfaceProvider.Rest.Extensions
{
    public static class ModelMappersConfigurationExtenssions
    {

        public static void BindPlatformModelMappers(this ComponentsModelMapper modelsMapper)
        {
            // Binding another mapper means appending one more BindModelMapper call to this chain.
            modelsMapper
                .BindModelMapper<TaskLogMapper>()
                .BindModelMapper<TaskMapper>()
                .BindModelMapper<TaskProgressMapper>()
                .BindModelMapper<TaskResultMapper>();
        }
    }
}
