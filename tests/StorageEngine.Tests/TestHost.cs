/*
 * Supplies what the storage library's entry is built with in tests: fixed host answers, and a
 * persist storage that keeps objects in memory for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LanroLia.Common.Storage;
using LanroLia.DTO;
using LanroLia.Storage.Management;

namespace Tests.Shared;

/// <summary>
/// The host settings the storage library's entry is built with in tests.
/// </summary>
internal class HostSettings : IHostSettingsProvider
{
    public string Version => "1.0";
    public string GetHostname() => "node1";
    public string GetHostIpAddress() => "127.0.0.1";
}

/// <summary>
/// The platform's persist storage, in memory.
/// </summary>
internal class MemoryPersistStorage : IPersistStorage
{
    /// <summary>
    /// Keyed by Uid, so saving or updating an object with an existing Uid replaces the earlier one.
    /// </summary>
    private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();
    public void SaveObject(DtoBase dtoObject) => _objects[dtoObject.Uid] = dtoObject;
    public void UpdateObject(DtoBase dtoObject) => _objects[dtoObject.Uid] = dtoObject;
    /// <summary>
    /// An unknown Uid gives null; a stored object of another type makes the cast throw.
    /// </summary>
    public T LoadObject<T>(string dtoUid) where T : DtoBase => _objects.TryGetValue(dtoUid, out object o) ? (T)o : null;
    public List<T> LoadObjects<T>() where T : DtoBase => _objects.Values.OfType<T>().ToList();
    /// <summary>
    /// The filter, ordering, take and skip are not applied: every stored T is returned.
    /// </summary>
    public List<T> LoadObjects<T>(Expression<Func<T, bool>> whereFilter = null, Expression<Func<T, object>> orderByAscExpression = null,
        Expression<Func<T, object>> orderByDescExpression = null, int take = 0, int skip = 0) where T : DtoBase => LoadObjects<T>();
    public void RemoveObject<T>(string dtoUid) where T : DtoBase => _objects.Remove(dtoUid);
}
