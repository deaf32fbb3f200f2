/*
 * AutoMapper extension methods mark base-class members of the destination type as ignored, so a
 * map does not need a source for them. Each method calls ForMember on the expression it was given
 * and returns that same expression, so the calls can be chained inside a CreateMap configuration.
 */
using AutoMapper;
using LanroLia.Common.Data.Model;
using LanroLia.DTO;

public static class MapperExtension
{
    /// <summary>
    /// Usable only when the destination derives from DtoBase; only Uid is excluded.
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreDtoBaseProperties<TSource, TDestination>(this IMappingExpression<TSource, TDestination> mapping) where TDestination : DtoBase
    {
        mapping.ForMember(d => d.Uid, c => c.Ignore());

        return mapping;
    }

    public static IMappingExpression<TSource, TDestination> IgnoreModelObjectProperties<TSource, TDestination>(this IMappingExpression<TSource, TDestination> mapping) where TDestination : ModelObject
    {
        mapping.ForMember(d => d.ParentObject, c => c.Ignore());

        mapping.ForMember(d => d.ODataContext, c => c.Ignore());
        mapping.ForMember(d => d.Description, c => c.Ignore());
        mapping.ForMember(d => d.ODataType, c => c.Ignore());
        mapping.ForMember(d => d.CustomODataId, c => c.Ignore());
        mapping.ForMember(d => d.Copyright, c => c.Ignore());
        mapping.ForMember(d => d.ChildrenObject, c => c.Ignore());

        return mapping;
    }

    /// <summary>
    /// Name is kept apart from IgnoreModelObjectProperties, so maps that do fill Name can skip only
    /// the other members.
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreModelObjectNameProperty<TSource, TDestination>(this IMappingExpression<TSource, TDestination> mapping) where TDestination : ModelObject
    {
        mapping.ForMember(d => d.Name, c=> c.Ignore());

        return mapping;
    }
}
