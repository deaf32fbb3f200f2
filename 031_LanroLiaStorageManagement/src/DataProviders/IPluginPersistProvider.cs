/*
 * Generic persistence contract for DTOs keyed by T1 through DtoBase<T1>. It reads all items or
 * items matching an expression filter, adds and updates items, and removes them by item or by key.
 */
using System.Linq.Expressions;
using LanroLia.DTO;

namespace LanroLia.Storage.Management.DataProviders;

public interface IPluginPersistProvider<T, T1>
    where T : DtoBase<T1>
{
    IEnumerable<T> GetItems();
    IEnumerable<T> GetItems(Expression<Func<T, bool>> filter);
    void AddItem(T item);
    void RemoveItem(T item);
    void RemoveItem(T1 itemId);
    void UpdateItem(T item);
}
