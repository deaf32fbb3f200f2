/*
 * Persists DtoBase-derived objects through one Entity Framework Core context, and serializes every
 * read and write on a lock object that is also handed to the context. Reads build a query with the
 * context's include paths and materialize it under the lock. Saves look each object up by Uid,
 * then either add it or merge it into the tracked copy, walking its references and collections the
 * same way before SaveChanges. A failed save clears the change tracker. Export writes the objects
 * of every entity type to XML, and import wipes the database, replays the files through SaveObject
 * and deletes them.
 */
using System.Runtime.Serialization;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Design;
using NLog;
using LanroLia.Common.DTO;
using LanroLia.Common.Log;
using LanroLia.Common.Storage;
using LanroLia.Common.Storage.ChangeTracker;
using LanroLia.Common.Storage.EF;
using LanroLia.DTO;
using LanroLia.Utils.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Database
{
    public class VsaPersistStorageEF : IPersistStorage, IDesignTimeDbContextFactory<VsaPersistStorageContext>
    {
        protected Logger Log { get; private set; }
        /// <summary>
        /// Every public read and write takes this lock, and it is passed to the context, so
        /// storages built with the same object wait on one another.
        /// </summary>
        private readonly object _syncObject;
        private IChangeTracker _changeTracker;

        /// <summary>
        /// One context lives for the whole lifetime of the instance, and CreateDbContext hands out
        /// this same object.
        /// </summary>
        private readonly VsaPersistStorageContext _context;

        public VsaPersistStorageEF()
        {
            Log = PlatformLogManager.CreateNullLogger();
            _syncObject = new object();
            var connectionString = "VSAManagementConsole_Plugin.db";
            // The path is built by plain concatenation with the base directory, so a base of /app/
            // gives "Filename = /app//VSAManagementConsole_Plugin.db".
            var data = $"Filename = {AppDomain.CurrentDomain.BaseDirectory + "/" + connectionString}";
            _context = new VsaPersistStorageContext(data, _syncObject);
        }

        public VsaPersistStorageEF(string connectionString, object syncObject = null, string configFileName = "",
            string eventsFileName = "")
        {
            Log = PlatformLogManager.CreateNullLogger();
            // A null syncObject gets a private lock; passing one shared object makes several
            // storages and their contexts serialize on it.
            _syncObject = syncObject ?? new object();
            _context = new VsaPersistStorageContext(connectionString, _syncObject);
        }
        
        public int Count<T>() where T : DtoBase
        {
            // Like the other reads this count runs inside the lock.
            lock (_syncObject)
            {
                return SetWithIncludes<T>().Count();
            }
        }

        public T LoadObject<T>(string dtoUid) where T : DtoBase
        {
            T item;
            lock (_syncObject)
            {
                // FirstOrDefault yields null when no row has this Uid; the query runs inside the
                // lock and the value is returned after the lock is released.
                item = SetWithIncludes<T>().Where(entry => entry.Uid.Equals(dtoUid)).FirstOrDefault();
            }

            return item;
        }

        public List<T> LoadObjects<T>() where T : DtoBase
        {
            lock (_syncObject)
            {
                return SetWithIncludes<T>()?.ToList();
            }
        }

        /// <summary>
        /// Returns a deferred query that runs only when enumerated and takes no lock itself, which
        /// is why the Load and Count methods enumerate it inside the lock. The navigation paths
        /// come from the context for T, so loaded objects arrive with those relations filled.
        /// </summary>
        public IQueryable<T> SetWithIncludes<T>() where T : DtoBase
        {
            return _context
                .Set<T>()
                .Include(_context.GetIncludePaths(typeof(T)));
        }
        public List<T> LoadObjects<T>(System.Linq.Expressions.Expression<System.Func<T, bool>> whereFilter = null,
            System.Linq.Expressions.Expression<System.Func<T, object>> orderByAscExpression = null, System.Linq.Expressions.Expression<System.Func<T, object>> orderByDescExpression = null, int take = 0, int skip = 0) where T : DtoBase
        {
            lock (_syncObject)
            {
                // The steps run in a fixed order: filter, ascending sort, descending sort, skip,
                // take. A zero skip or take means no limit, and with skip 20 and take 10 the
                // result is rows 21 to 30 of the sorted set. When both sort expressions are given,
                // the descending one is applied last and becomes the primary order.
                IQueryable<T> set = SetWithIncludes<T>();

                if (whereFilter != null)
                {
                    set = set.Where(whereFilter);
                }

                if (orderByAscExpression != null)
                {
                    set = set.OrderBy(orderByAscExpression);
                }

                if (orderByDescExpression != null)
                {
                    set = set.OrderByDescending(orderByDescExpression);
                }

                if (skip > 0)
                {
                    set = set.Skip(skip);
                }
                if (take > 0)
                {
                    set = set.Take(take);
                }
                return set.ToList();
            }
        }

        public void SaveObject(DtoBase dtoObject)
        {
            Log.Debug($"Start waiting lock in insert objectId = {dtoObject.Uid}");
            lock (_syncObject)
            {
                // Automatic change detection is switched off while the graph is attached and
                // restored afterwards, even if SaveChanges throws.
                bool tmp = _context.ChangeTracker.AutoDetectChangesEnabled;
                _context.ChangeTracker.AutoDetectChangesEnabled = false;
                Log.Debug($"Start lock in insert objectId = {dtoObject.Uid}");

                try
                {
                    Log.Debug($"Start add/update object in insert objectId = {dtoObject.Uid}");
                    // This attaches or merges the whole object graph in the tracker; nothing
                    // reaches the database until SaveChanges.
                    AddOrUpdateObject(dtoObject);
                    Log.Debug($"End add/update object in insert objectId = {dtoObject.Uid}");

                    Log.Debug($"Start save object in insert objectId = {dtoObject.Uid}");
                    _context.SaveChanges();
                    Log.Debug($"End save object in insert objectId = {dtoObject.Uid}");
                }
                catch
                {
                    // Clearing detaches everything, including entries attached before the failure,
                    // so the next call on this shared context starts with nothing tracked.
                    _context.ChangeTracker.Clear();
                    throw;
                }
                finally
                {
                    _context.ChangeTracker.AutoDetectChangesEnabled = tmp;
                }
                Log.Debug($"End lock in insert objectId = {dtoObject.Uid}");
            }
        }

        /// <summary>
        /// Merges one object into the context by primary key and then recurses. Find checks tracked
        /// entities first and then the database, using the runtime type, so a derived DTO is looked
        /// up in its own set.
        /// </summary>
        private void AddOrUpdateObject(DtoBase dtoObject)
        {
            var entityWithPrimaryKey = _context.Find(dtoObject.GetType(), dtoObject.Uid);

            //entry already exists
            if (entityWithPrimaryKey != null)
            {
                var originalDtoObject = (DtoBase)entityWithPrimaryKey;

                var currentEntry = _context.Entry(dtoObject);
                var originalEntry = _context.Entry(originalDtoObject);

                // With navigations, the incoming instance replaces the tracked one: the old entry
                // is detached and the new one is attached as Modified, so all its scalar
                // properties count as changed. Without navigations, only the values are copied
                // onto the tracked instance, which stays tracked and has just the differing
                // properties marked.
                if (currentEntry.References.Any() || currentEntry.Collections.Any())
                {
                    originalEntry.State = EntityState.Detached;
                    currentEntry.State = EntityState.Modified;
                }
                else
                {
                    originalEntry.CurrentValues.SetValues(dtoObject);
                }

                // Related objects are merged by the same rule, so references and collection items
                // that already exist are updated rather than inserted again.
                RefreshChangesInReferences(currentEntry);
                RefreshChangesInCollections(currentEntry);
            }
            //no such entry yet
            else
            {
                // Add starts tracking the object, and any reachable related objects not yet
                // tracked, as new rows.
                _context.Add(dtoObject);
            }
        }

        private void RefreshChangesInReferences(EntityEntry<DtoBase> entry)
        {
            // The list is a snapshot taken before recursing, because the recursive calls attach
            // and detach entities while the loop runs.
            foreach (var reference in entry.References.ToList())
            {
                var value = reference.CurrentValue as DtoBase;

                // Null references and references whose Uid is null or empty are left untouched.
                if (!string.IsNullOrEmpty(value?.Uid))
                {
                    AddOrUpdateObject(value);
                }
            }
        }

        private void RefreshChangesInCollections(EntityEntry<DtoBase> entry)
        {
            foreach (var collection in entry.Collections.ToList())
            {
                // Every collection item is merged, with no Uid check, unlike references.
                foreach (var item in collection.CurrentValue.Cast<object>().ToList())
                {
                    var value = item as DtoBase;
                    AddOrUpdateObject(value);
                }
            }
        }

        /// <summary>
        /// Copies only the property values onto the tracked or loaded row and saves; navigations on
        /// dtoObject are not followed, and change detection stays on here. A Uid with no row throws
        /// KeyNotFoundException.
        /// </summary>
        public void UpdateObject(DtoBase dtoObject)
        {
            lock (_syncObject)
            {
                Log.Debug($"Start lock in update objectId = {dtoObject.Uid}");

                var entityWithPrimaryKey = _context.Find(dtoObject.GetType(), dtoObject.Uid);

                if (entityWithPrimaryKey != null)
                {
                    var originalDtoObject = (DtoBase)entityWithPrimaryKey;

                    var originalEntry = _context.Entry(originalDtoObject);


                    originalEntry.CurrentValues.SetValues(dtoObject);

                    SaveChangesOrClear();

                    Log.Debug($"End lock in update objectId = {dtoObject.Uid}");
                }
                else
                {
                    throw new System.Collections.Generic.KeyNotFoundException($"Object not found!");
                }
            }
        }

        /// <summary>
        /// A failed save leaves no changes tracked for the next one.
        /// </summary>
        private void SaveChangesOrClear()
        {
            try
            {
                _context.SaveChanges();
            }
            catch
            {
                _context.ChangeTracker.Clear();
                throw;
            }
        }

        /// <summary>
        /// A Uid with no row throws KeyNotFoundException instead of doing nothing; a failed save
        /// clears the tracker through SaveChangesOrClear.
        /// </summary>
        public void RemoveObject<T>(string dtoUid) where T : DtoBase
        {
            lock (_syncObject)
            {
                var dtoObject = _context.Find<T>(dtoUid);

                if (dtoObject != null)
                {
                    _context.Remove(dtoObject);
                    SaveChangesOrClear();
                }
                else
                {
                    throw new System.Collections.Generic.KeyNotFoundException("Object not found!");
                }
            }
        }

        /// <summary>
        /// Stores the tracker and returns this same instance so the call can be chained.
        /// </summary>
        public virtual IPersistStorage BindChangeTracker(IChangeTracker changeTracker)
        {
            _changeTracker = changeTracker;
            return this;
        }


        public void ExportFromStorage(string configFileName, string eventsFileName)
        {
            List<DtoBase> serviceConfigList = new();
            List<DtoBase> serviceEventsList = new();

            var allTypesInDb = _context.Model.GetEntityTypes().ToList();
            
            foreach (var itemType in allTypesInDb)
            {
                var objectType = itemType.ClrType;

                // GetMethod with an empty parameter list matches only the parameterless
                // LoadObjects<T> overload, because the filtered overload's five optional
                // parameters still count as parameters. Each type is then loaded under its own
                // lock, not under one lock for the whole export.
                var mi = typeof(VsaPersistStorageEF).GetMethod("LoadObjects", new System.Type[] { });
                var gmi = mi.MakeGenericMethod(objectType);

                if (gmi != null)
                {
                    dynamic itemOfTypeList = gmi.Invoke(this, new object[] { });

                    if (itemOfTypeList != null)
                    {
                        // Objects of every entity type go into the list that is written to
                        // eventsFileName.
                        serviceEventsList.AddRange(itemOfTypeList);
                    }
                }
            }

            ObjectSerializer<List<DtoBase>>.ToXml(configFileName, serviceConfigList);
            ObjectSerializer<List<DtoBase>>.ToXml(eventsFileName, serviceEventsList);
        }

        /// <summary>
        /// The config file comes first: if it exists, the database is wiped, its entries are saved
        /// one by one and the file is deleted. The events file comes next and is saved on top
        /// without wiping. The returned list holds the config entries before the event entries, and
        /// a second call finds no files and returns an empty list.
        /// </summary>
        public List<DtoBase> LoadStateFromConfigFile(string configFileName, string eventsFileName)
        {
            List<DtoBase> res = new();

            if (File.Exists(configFileName))
            {
                Log.Info("Trying to restore Service State from configuration file");

                var config = ObjectSerializer<List<DtoBase>>.FromXml(configFileName);

                if (config != null)
                {
                    _context.ClearExistingDataBase();

                    config.ForEach(entry => SaveObject(entry));
                }

                res.AddRange(config);

                // The file is deleted only after every entry is saved, so a save that throws
                // leaves it in place for another try.
                File.Delete(configFileName);

                Log.Info("Restoring Service State from configuration file was success");
            }

            if (File.Exists(eventsFileName))
            {
                Log.Info("Trying to restore Service Events from file");

                var events = ObjectSerializer<List<DtoBase>>.FromXml(eventsFileName);

                if (events != null)
                {
                    events.ForEach(entry => SaveObject(entry));
                }

                res.AddRange(events);

                File.Delete(eventsFileName);

                Log.Info("Restoring Service Events from file was success");
            }

            return res;
        }

        /// <summary>
        /// Does nothing; the context is neither disposed nor closed here.
        /// </summary>
        public void Uninitialize()
        {
        }

        /// <summary>
        /// Ignores args and returns the instance's own context, so design-time tools share the same
        /// context and lock.
        /// </summary>
        public VsaPersistStorageContext CreateDbContext(string[] args)
        {
            return _context;
        }
    }
}
