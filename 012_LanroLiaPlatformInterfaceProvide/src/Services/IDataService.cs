/*
 * Generic read-only data source that exposes the whole item collection and looks up one item by
 * string id.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services {
    public interface IDataService<T> {
        IReadOnlyCollection<T> Collection { get; }
        T Find( string id );
    }
}
