using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Extensions
{
    using DataMemberAttribute = System.Runtime.Serialization.DataMemberAttribute;

    /// <summary>
    /// Extension methods that build a Queryable.OrderBy or OrderByDescending call from a field name
    /// given as a string, so the sort runs through the query's own provider.
    /// </summary>
    public static class QueryableExtension
    {
        /// <summary>
        /// Sorts the elements of a sequence in a particular order.
        /// </summary>
        /// <param name="query">A sequence of values to order.</param>
        /// <param name="memberName">The name of first parameter for sorting.</param>
        /// <param name="ascending">Type of sorting. True -  ascending, false - descending.</param>
        /// <exception cref="ArgumentException">Member (memberName) isn't found.</exception>
        /// <returns>An System.Linq.IOrderedQueryable`1 whose elements are sorted according to a key.</returns>
        public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> query, string memberName, bool ascending = true)
        {
            // A null or empty name leaves the query unsorted and only casts it; the cast throws if
            // the source is not already an IOrderedQueryable.
            if (string.IsNullOrEmpty(memberName))
            {
                return (IOrderedQueryable<T>) query;
            }

            // A [DataMember] Name takes precedence over the CLR property name, so clients can sort
            // by the serialized field name; when several properties carry that name, the first one
            // wins.
            List<PropertyInfo> dataMembers = CustomReflection.GetPropertiesByAttribute(typeof(T), typeof(DataMemberAttribute),
                obj => ((DataMemberAttribute)obj).Name == memberName)
                .ToList();

            // Falls back to a public property whose CLR name matches exactly, case included.
            var member = dataMembers.Count > 0 ? dataMembers[0] : typeof(T).GetProperty(memberName);

            if (member == null)
            {
                throw new ArgumentException("Member " + memberName + " isn't found.");
            }

            var param = new[]
            {
                Expression.Parameter(typeof(T), "")
            };

            // Builds the selector x => x.Member; its return type supplies the second generic
            // argument of the Queryable method.
            var property = Expression.Property(param[0], member);
            var selector = Expression.Lambda(property, param);
            var temp = ascending ? "OrderBy" : "OrderByDescending";

            var constructor = new[]
            {
                typeof(T), selector.ReturnType
            };

            // Calls Queryable.OrderBy<T, TKey> by name, so the key type can be any property type
            // without a generic argument at compile time.
            var resultExpression = Expression.Call(typeof(Queryable), temp, constructor, query.Expression,
                selector);

            return (IOrderedQueryable<T>) query.Provider.CreateQuery(resultExpression);
        }

        /// <summary>
        /// Sorts the elements of a sequence in a particular order.
        /// </summary>
        /// <param name="query">A sequence of values to order.</param>
        /// <param name="memberName">The name of first parameter for sorting.</param>
        /// <param name="subMemberName">The name of second parameter for sorting.</param>
        /// <param name="ascending">Type of sorting. True -  ascending, false - descending.</param>
        /// <exception cref="ArgumentException">Member (memberName) isn't found.</exception>
        /// <returns>An System.Linq.IOrderedQueryable`1 whose elements are sorted according to a key.</returns>
        public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> query, string memberName, string subMemberName, bool ascending = true)
        {
            // Unlike the single-member overload, an empty memberName here is not a no-op and ends
            // in the ArgumentException below.
            var dataMembers = CustomReflection.GetPropertiesByAttribute(typeof(T), typeof(DataMemberAttribute),
                obj => ((DataMemberAttribute)obj).Name == memberName)
                .ToList();

            var member = dataMembers.Count > 0 ? dataMembers[0] : typeof(T).GetProperty(memberName);

            if (member == null)
            {
                throw new ArgumentException("Member " + memberName + " isn't found.");
            }

            // The sub-member is looked up on the declared type of the outer property, with the
            // same DataMember-first rule; for "Address" and "City" the key is x => x.Address.City.
            var subMemberDataMembers = CustomReflection.GetPropertiesByAttribute(member.PropertyType, typeof(DataMemberAttribute),
                obj => ((DataMemberAttribute)obj).Name == subMemberName)
                .ToList();
            var subMember = subMemberDataMembers.Any() ? subMemberDataMembers.First() : member.PropertyType.GetProperty(subMemberName);
            if (subMember == null)
            {
                throw new ArgumentException($"Submember {subMemberName} isn't found in {member.Name}.");
            }

            var param = new[]
            {
                Expression.Parameter(typeof(T), "")
            };

            var property = Expression.Property(param[0], member);
            var subProperty = Expression.Property(property, subMember);
            var selector = Expression.Lambda(subProperty, param);
            var temp = ascending ? "OrderBy" : "OrderByDescending";

            var constructor = new[]
            {
                typeof(T), selector.ReturnType,
            };

            var resultExpression = Expression.Call(typeof(Queryable), temp, constructor, query.Expression,
                selector);

            return (IOrderedQueryable<T>) query.Provider.CreateQuery(resultExpression);
        }
    }
}
