/*
 * Generic read-only repository contract for exposing the whole collection, looking up one item by
 * string id, and ordering items by a member name.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services
{
    public interface IServiceRepository<T>
    {
        IReadOnlyCollection<T> Collection { get; }
        T Find(string id);
        IReadOnlyCollection<T> GetCollectionOrderBy(string memberName, bool ascending, IReadOnlyCollection<T> collection = null);
    }
}
