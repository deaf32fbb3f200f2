/*
 * Two creation contracts: one yields a sequence of items, the other a single item.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
    public interface IFactory<out T>
    {
        IEnumerable<T> Create();
    }

    public interface ICreator<out T>
    {
        T Create();
    }
}
