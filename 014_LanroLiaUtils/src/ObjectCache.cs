using System;
using System.Threading;

namespace LanroLia.Utils;

/// <summary>
/// Fills the cached object anew (the callee replaces or edits the given reference).
/// </summary>
public delegate void ObjectCacheUpdate<T>(ref T entity);

public enum CacheUpdateMethod
{
    /// <summary>The object is refreshed when it is read after its period has run out.</summary>
    ONDEMAND,
    /// <summary>A timer also refreshes the object once every period.</summary>
    AUTOUPDATE
}

/// <summary>
/// One object kept for a period: read with GetCachedEntity, which refreshes it first when the period has
/// run out or it was set dirty.
/// </summary>
public class ObjectCache<T> : IDisposable
{
    private readonly object _sync = new object();
    private readonly ObjectCacheUpdate<T> _update;
    private readonly TimeSpan _period;
    private readonly Timer _timer;
    private T _entity;
    private DateTime _updatedUtc = DateTime.MinValue;

    public ObjectCache(ObjectCacheUpdate<T> update, int periodMs)
        : this(default, update, periodMs, CacheUpdateMethod.ONDEMAND)
    {
    }

    public ObjectCache(T entity, ObjectCacheUpdate<T> update, int periodMs, CacheUpdateMethod method)
    {
        _entity = entity;
        _update = update;
        _period = TimeSpan.FromMilliseconds(periodMs);
        if (method == CacheUpdateMethod.AUTOUPDATE)
            _timer = new Timer(_ => Refresh(true, false), null, 0, periodMs);
    }

    public bool IsRefreshNeeded => DateTime.UtcNow - _updatedUtc >= _period;

    public T GetCachedEntity()
    {
        Refresh(false, true);
        return _entity;
    }

    /// <summary>
    /// Marks the object out of date, so the next read refreshes it.
    /// </summary>
    public void SetDirty()
    {
        _updatedUtc = DateTime.MinValue;
    }

    /// <summary>
    /// Refreshes the object when forced or out of date; without wait, returns at once if another refresh runs.
    /// </summary>
    public void Refresh(bool force, bool wait)
    {
        if (wait)
            Monitor.Enter(_sync);
        else if (!Monitor.TryEnter(_sync))
            return;
        try
        {
            if (force || IsRefreshNeeded)
            {
                _update(ref _entity);
                _updatedUtc = DateTime.UtcNow;
            }
        }
        finally
        {
            Monitor.Exit(_sync);
        }
    }

    public void Dispose()
    {
        _timer?.Dispose();
    }
}
