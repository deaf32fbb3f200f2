/*
 * Keeps DTO objects in an in-memory dictionary keyed by Uid. Every read and write takes the same
 * lock object, so calls from different threads see consistent contents. SaveObjects can first drop
 * all stored objects of the given type and then add the new ones, all within one lock.
 */
using LanroLia.Common.Configuration;
using LanroLia.Common.Services;

using System.Collections.Generic;
using System.Linq;

using System.Collections.Concurrent;
using LanroLia.DTO;
using LanroLia.Utils.Extensions;

namespace LanroLia.Core.Services
{
    internal class ObjectStoreService : IObjectStoreService, LanroLia.Common.Configuration.IPlatformService
    {
        private static ObjectStoreService _instanse = null;
        private Dictionary<string, DtoBase> _objectStore;
        private object _syncObject;
        public static ObjectStoreService CreateInstance()
        {
            // Returns the shared instance and creates it on the first call. The public constructor
            // still allows separate stores, each with its own dictionary.
            return _instanse ?? (_instanse = new ObjectStoreService());
        }

        public ObjectStoreService()
        {
            _objectStore = new Dictionary<string, DtoBase>();
            _syncObject = new object();
        }

        public T GetObject<T>(string id) where T:DtoBase
        {
            lock (_syncObject)
            {
                // Returns null both when the id is absent and when the stored object is not a T.
                return _objectStore.ContainsKey(id) ? _objectStore[id] as T : null;
            }
        }

        public void SaveObject(DtoBase obj)
        {
            lock (_syncObject)
            {
                // Saving an object whose Uid is already stored replaces the earlier object.
                this._objectStore[obj.Uid] = obj;
            }
        }
        public void SaveObjects<T>(IEnumerable<T> entities, bool removeSameType = true) where T : DtoBase
        {
            // When IsNullOrEmpty reports true, the method returns before taking the lock, so
            // existing objects of type T are kept even if removeSameType is true.
            if (entities.IsNullOrEmpty())
                return;

            lock (_syncObject)
            {
                if (removeSameType)
                    RemoveAll<T>();

                foreach (var entity in entities)
                    _objectStore[entity.Uid] = entity;
            }
        }

        public void RemoveAll<T>() where T : DtoBase
        {
            lock (_syncObject)
            {
                // The matches are copied with ToList first, because removing entries while
                // enumerating Values would throw.
                foreach (var item in _objectStore.Values.OfType<T>().ToList())
                {
                    _objectStore.Remove(item.Uid);
                }
            }
        }
    }
}
