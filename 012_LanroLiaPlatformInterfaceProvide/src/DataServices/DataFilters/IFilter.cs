/*
 * Declares a filter that takes a sequence of items and returns a sequence of the same type.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.DataFilters
{
    internal interface IFilter<T>
    {
        IEnumerable<T> AcceptFilter(IEnumerable<T> collection);
    }
}
