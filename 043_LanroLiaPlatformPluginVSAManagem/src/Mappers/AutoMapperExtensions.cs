/*
 * Adds fluent helpers to AutoMapper mapping expressions. The MapMembers overloads wrap a caller's
 * action as an AfterMap step, which runs once ordinary member mapping has filled the destination.
 * IgnoreMember excludes one destination member from mapping. Each helper returns the expression,
 * so more configuration calls can be chained.
 */
using AutoMapper;
using System;
using System.Linq.Expressions;

namespace LanroLia.Platform.Plugin.VSAManagement.Mappers
{
    public static class AutoMapperExtensions
    {
        /// <summary>
        /// Spcifies mapping action for mapper
        /// </summary>
        /// <typeparam name="TSource">Source type</typeparam>
        public static IMappingExpression<TSource, TDestination> MapMembers<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> mappingExpression, Action<TDestination> mapAction)
        {
            // The source is dropped, so the action sees only the destination that has already been
            // mapped.
            return mappingExpression.AfterMap((src, dest) => mapAction(dest));
        }


        /// <summary>
        /// Spcifies mapping action for mapper
        /// </summary>
        /// <typeparam name="TSource">Source type</typeparam>
        /// <param name="mapAction">Destination, Source</param>
        public static IMappingExpression<TSource, TDestination> MapMembers<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> mappingExpression, Action<TDestination, TSource> mapAction)
        {
            // The arguments are swapped into destination-first order to match the action's
            // signature.
            return mappingExpression.AfterMap((src, dest) => mapAction(dest, src));
        }

        /// <summary>
        /// Spcifies mapping action for mapper
        /// </summary>
        /// <typeparam name="TSource">Source type</typeparam>
        public static IMappingExpression<TSource, TDestination> MapMembers<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> mappingExpression, Action<TDestination, TSource, ResolutionContext> mapAction)
        {
            // The resolution context is also passed, so the action can use the context of the
            // mapping that is running.
            return mappingExpression.AfterMap((src, dest, context) => mapAction(dest, src, context));
        }

        public static IMappingExpression<TSource, TDestination> IgnoreMember<TSource, TDestination, TMember>(
            this IMappingExpression<TSource, TDestination> mappingExpression,
            Expression<Func<TDestination, TMember>> destinationMember)
        {
            // ForMember changes the expression in place, so its result is discarded and the
            // original expression is returned.
            mappingExpression.ForMember(destinationMember, act => act.Ignore());
            return mappingExpression;
        }
    }
}
