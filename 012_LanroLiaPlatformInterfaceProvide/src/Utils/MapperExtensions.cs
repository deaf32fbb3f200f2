using AutoMapper;
using LanroLia.Common.Data.Model;
using LanroLia.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Utils
{
    /// <summary>
    /// Ignores, on the destination of a map, the members the DTO and model bases carry.
    /// </summary>
    public static class MapperExtensions
    {
        /// <summary>
        /// Leaves DtoBase's Uid unmapped.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreDtoBaseProperties<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expression)
        {
            return expression.ForMember(nameof(DtoBase.Uid), o => o.Ignore());
        }

        /// <summary>
        /// Runs the action on the destination, the source and the context after the members are mapped.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> MapMembers<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expression, System.Action<TDestination, TSource, ResolutionContext> action)
        {
            return expression.AfterMap((source, destination, context) => action(destination, source, context));
        }

        /// <summary>
        /// Leaves ModelObject's Name unmapped.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreModelObjectNameProperty<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expression)
        {
            return expression.ForMember(nameof(ModelObject.Name), o => o.Ignore());
        }
    }
}
