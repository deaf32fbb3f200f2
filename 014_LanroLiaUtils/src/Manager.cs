/*
 * Abstract singleton base for managers that keep items in a thread-safe dictionary keyed by
 * arbitrary objects. Derived classes implement Initialize and use the protected add, remove,
 * update and lookup helpers. Enumerating the manager yields the stored values.
 */
using System.Collections;
using System.Collections.Concurrent;

namespace LanroLia.Utils;

public abstract class Manager<T, TManageItem, TInitType> : Singleton<T>, IManager<TInitType>, IEnumerable<TManageItem>, IEnumerable
    where T : class, new() where TInitType : class
{
    protected ConcurrentDictionary<object, TManageItem> Items = new ConcurrentDictionary<object, TManageItem>();
    protected readonly object SyncObj = new Object();

    protected Manager()
    {
    }

    public abstract void Initialize(TInitType data = null);

    public virtual void Reset()
    {
    }

    IEnumerator<TManageItem> IEnumerable<TManageItem>.GetEnumerator()
    {
        return Items.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return Items.Values.GetEnumerator();
    }

    protected virtual bool AddItem(object key, TManageItem item)
    {
        // TryAdd fails on a duplicate key, leaving the existing item in place and returning false.
        if (Items.TryAdd(key, item))
            return true;
        return false;
    }

    private bool AddItem(TManageItem item)
    {
        if (Items.TryAdd(item.GetHashCode(), item))
            return true;
        return false;
    }

    protected bool RemoveItem(object key)
    {
        if (Items.TryRemove(key, out var removedCluster))
            return true;
        return false;
    }

    protected void UpdateItem(object key, TManageItem item)
    {
        // The indexer adds the item when the key is missing and overwrites it when present, unlike
        // AddItem.
        Items[key] = item;
    }

    protected List<TManageItem> GetItems()
    {
        // Returns a copy, so callers can change the list without touching the dictionary.
        return new List<TManageItem>(Items.Values);
    }

    protected TManageItem GetItem(object key)
    {
        if (Items.TryGetValue(key, out TManageItem value))
            return value;
        // A missing key gives the type's default, which is null for reference types.
        return default;
    }
}
