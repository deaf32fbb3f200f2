/*
 * Base for typed data services that expose a collection and lookup by id. GetCollectionOrderBy
 * sorts either the given collection or the full Collection by a member whose name is supplied at
 * runtime.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services
{
    using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;

    internal abstract class DataServiceBase<T> : DataServiceBase, IDataService<T>
    {
        public abstract IReadOnlyCollection<T> Collection { get; }

        public abstract T Find(string id);

        public virtual IReadOnlyCollection<T> GetCollectionOrderBy(string memberName, bool ascending, IReadOnlyCollection<T> collection)
        {
            if (collection is null)
            {
                collection = Collection;
            }

            if (string.IsNullOrEmpty(memberName))
            {
                return collection;
            }

            try
            {
                // ToList runs the sort inside the try. An ArgumentException from the name-based
                // sort is logged as a missing sort field, and the collection is returned unsorted.
                var result = collection.AsQueryable().OrderBy(memberName, ascending);
                return result.ToList();
            }
            catch (ArgumentException)
            {
                Logger?.Error($"Repository: Sort field '{memberName}' isn't find.");
                return collection;
            }
        }
    }
}
