/*
 * Entity Framework Core helpers for eager loading. GetIncludePaths walks the model's navigation
 * graph depth-first from an entity type and yields one dotted path per leaf, and Include applies
 * each of those paths to a query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace LanroLia.Common.Storage.EF
{
    public static class DbContextExtensions
    {
        /// <summary>
        /// Includes every given navigation path.
        /// </summary>
        public static IQueryable<T> Include<T>(this IQueryable<T> source, IEnumerable<string> navigationPropertyPaths) where T : class
        {
            // Chains one Include per path onto the query; with no paths, the query comes back
            // unchanged.
            return navigationPropertyPaths.Aggregate(source, (query, path) => query.Include(path));
        }

        /// <summary>
        /// The paths of all navigations reachable from the entity type, each navigation taken once and the inverse
        /// of a taken navigation skipped.
        /// </summary>
        public static IEnumerable<string> GetIncludePaths(this DbContext context, Type clrEntityType)
        {
            var entityType = context.Model.FindEntityType(clrEntityType);
            if (entityType == null)
            {
                yield break;
            }

            // This set is shared by the whole walk, so a navigation reached again by another route
            // is not followed twice, which also stops cycles.
            var includedNavigations = new HashSet<INavigation>();
            // Holds one enumerator per depth; the Current of each, read from bottom to top, spells
            // out the path being followed.
            var stack = new Stack<IEnumerator<INavigation>>();
            while (true)
            {
                var entityNavigations = new List<INavigation>();
                foreach (var navigation in entityType.GetNavigations())
                {
                    if (includedNavigations.Add(navigation))
                    {
                        entityNavigations.Add(navigation);
                    }
                }

                if (entityNavigations.Count == 0)
                {
                    if (stack.Count > 0)
                    {
                        // Only leaves are yielded. For example, an Order with Customer (which has
                        // Address) and Lines gives Customer.Address, then Lines; Include of a
                        // dotted path also loads its prefixes.
                        yield return string.Join(".", stack.Reverse().Select(e => e.Current.Name));
                    }
                }
                else
                {
                    foreach (var navigation in entityNavigations)
                    {
                        if (navigation.Inverse != null)
                        {
                            // Marking the inverse keeps Customer.Orders from leading back to Order
                            // after Order.Customer was taken.
                            includedNavigations.Add(navigation.Inverse);
                        }
                    }
                    stack.Push(entityNavigations.GetEnumerator());
                }

                // A freshly pushed enumerator sits before its first item, so this call moves it
                // onto that item; levels with nothing left are popped.
                while (stack.Count > 0 && !stack.Peek().MoveNext())
                {
                    stack.Pop();
                }

                if (stack.Count == 0)
                {
                    break;
                }

                entityType = stack.Peek().Current.TargetEntityType;
            }
        }
    }
}
