/*
 * An Entity Framework Core context over a SQLite database that stores DtoAppliance and
 * DtoFileShare entities and serializes its tracking and save operations on a lock object. The
 * constructor stores the connection string and the lock, then migrates the schema at once, so
 * every new instance brings the database up to the latest migration. Most add, attach, find,
 * entry, remove, update and save overrides wrap the base call in a lock on _syncObject. Passing
 * the same object to several contexts makes them take turns. ClearExistingDataBase detaches every
 * tracked entity, then drops and rebuilds the database.
 */
using Microsoft.EntityFrameworkCore;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.DTO;
using LanroLia.Common.Log;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Database
{
    public class VsaPersistStorageContext : DbContext
    {
        /// <summary>
        /// Read by OnConfiguring, so it must be assigned before anything touches Database.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Monitor lock used by the overrides. A null from the caller is replaced by a private
        /// object, which then guards only this instance.
        /// </summary>
        private readonly object _syncObject;

        public VsaPersistStorageContext(string connectionString, object syncObject)
        {
            _connectionString = connectionString;
            _syncObject = syncObject ?? new object();
            // Migrate touches Database, which triggers OnConfiguring and so needs
            // _connectionString already set. A migration failure surfaces as an exception from the
            // constructor.
            Database.Migrate();
        }
        
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Each instance connects with its own stored connection string; no options are handed
            // to the base constructor.
            optionsBuilder.UseSqlite(_connectionString);
        }
        
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Appliances are keyed on Uid. NodeId is left out of the table, so it is neither saved
            // nor loaded.
            modelBuilder.Entity<DtoAppliance>().HasKey(a => a.Uid);
            modelBuilder.Entity<DtoAppliance>().Ignore(a => a.NodeId);
            // File shares are keyed on Uid too, and Id is excluded as a column. Together with the
            // access mode below, the Uid column alone persists the share's identity.
            modelBuilder.Entity<PluginPersist.Entities.DtoFileShare>().HasKey(a => a.Uid);
            modelBuilder.Entity<PluginPersist.Entities.DtoFileShare>().Ignore(a => a.Id);
            // Uid overrides the base property and keeps its value in Id: read and write it through the
            // property, not the base's backing field (which stays null).
            modelBuilder.Entity<PluginPersist.Entities.DtoFileShare>().Property(a => a.Uid).UsePropertyAccessMode(PropertyAccessMode.Property);
        }

        #region Syncronized access Methods

        /// <summary>
        /// Not locked here: the base parameterless SaveChanges calls SaveChanges(true), which is
        /// the locked override further down.
        /// </summary>
        public override int SaveChanges()
        {
            return base.SaveChanges();
        }

        public override DbSet<TEntity> Set<TEntity>()
        {
            // Only obtaining the DbSet is locked; queries composed on it later execute outside the
            // lock.
            lock (_syncObject)
            {
                return base.Set<TEntity>();
            }
        }

        public override object Find(Type entityType, params object[] keyValues)
        {
            lock (_syncObject)
            {
                // Find returns an already tracked entity without a query when it has one,
                // otherwise it queries. Both happen under the lock.
                return base.Find(entityType, keyValues);
            }
        }

        public override TEntity Find<TEntity>(params object[] keyValues)
        {
            lock (_syncObject)
            {
                return base.Find<TEntity>(keyValues);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry Entry(object entity)
        {
            lock (_syncObject)
            {
                return base.Entry(entity);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry Add(object entity)
        {
            lock (_syncObject)
            {
                // Add only marks the entity Added; nothing is written until a save.
                return base.Add(entity);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<TEntity> Add<TEntity>(TEntity entity)
        {
            lock (_syncObject)
            {
                return base.Add(entity);
            }
        }

        public override System.Threading.Tasks.ValueTask<Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry> AddAsync(object entity, System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken())
        {
            // The lock is released as soon as the pending task is returned, so the asynchronous
            // work finishes outside it. The same holds for every async override here.
            lock (_syncObject)
            {
                return base.AddAsync(entity, cancellationToken);
            }
        }

        public override System.Threading.Tasks.ValueTask<Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<TEntity>> AddAsync<TEntity>(TEntity entity, System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken())
        {
            lock (_syncObject)
            {
                return base.AddAsync(entity, cancellationToken);
            }
        }

        public override void AddRange(params object[] entities)
        {
            lock (_syncObject)
            {
                base.AddRange(entities);
            }
        }

        public override void AddRange(IEnumerable<object> entities)
        {
            lock (_syncObject)
            {
                base.AddRange(entities);
            }
        }

        public override System.Threading.Tasks.Task AddRangeAsync(IEnumerable<object> entities, System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken())
        {
            lock (_syncObject)
            {
                return base.AddRangeAsync(entities, cancellationToken);
            }
        }

        public override System.Threading.Tasks.Task AddRangeAsync(params object[] entities)
        {
            lock (_syncObject)
            {
                return base.AddRangeAsync(entities);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry Attach(object entity)
        {
            lock (_syncObject)
            {
                return base.Attach(entity);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<TEntity> Attach<TEntity>(TEntity entity)
        {
            lock (_syncObject)
            {
                return base.Attach(entity);
            }
        }

        public override void AttachRange(IEnumerable<object> entities)
        {
            lock (_syncObject)
            {
                base.AttachRange(entities);
            }
        }

        public override void AttachRange(params object[] entities)
        {
            lock (_syncObject)
            {
                base.AttachRange(entities);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<TEntity> Entry<TEntity>(TEntity entity)
        {
            lock (_syncObject)
            {
                return base.Entry(entity);
            }
        }

        public override System.Threading.Tasks.ValueTask<object> FindAsync(Type entityType, object[] keyValues, System.Threading.CancellationToken cancellationToken)
        {
            lock (_syncObject)
            {
                return base.FindAsync(entityType, keyValues, cancellationToken);
            }
        }

        public override System.Threading.Tasks.ValueTask<object> FindAsync(Type entityType, params object[] keyValues)
        {
            lock (_syncObject)
            {
                return base.FindAsync(entityType, keyValues);
            }
        }

        public override System.Threading.Tasks.ValueTask<TEntity> FindAsync<TEntity>(object[] keyValues, System.Threading.CancellationToken cancellationToken)
        {
            lock (_syncObject)
            {
                return base.FindAsync<TEntity>(keyValues, cancellationToken);
            }
        }

        public override System.Threading.Tasks.ValueTask<TEntity> FindAsync<TEntity>(params object[] keyValues)
        {
            lock (_syncObject)
            {
                return base.FindAsync<TEntity>(keyValues);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry Remove(object entity)
        {
            lock (_syncObject)
            {
                // Remove marks a tracked entity Deleted, or detaches one that was only Added. The
                // row disappears at the next save.
                return base.Remove(entity);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<TEntity> Remove<TEntity>(TEntity entity)
        {
            lock (_syncObject)
            {
                return base.Remove(entity);
            }
        }

        public override void RemoveRange(IEnumerable<object> entities)
        {
            lock (_syncObject)
            {
                base.RemoveRange(entities);
            }
        }

        public override void RemoveRange(params object[] entities)
        {
            lock (_syncObject)
            {
                base.RemoveRange(entities);
            }
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            lock (_syncObject)
            {
                // Holding the lock for the whole save keeps other callers on the same object from
                // changing the tracker while rows are written.
                return base.SaveChanges(acceptAllChangesOnSuccess);
            }
        }

        public override System.Threading.Tasks.Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken())
        {
            lock (_syncObject)
            {
                return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
            }
        }

        public override System.Threading.Tasks.Task<int> SaveChangesAsync(System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken())
        {
            lock (_syncObject)
            {
                return base.SaveChangesAsync(cancellationToken);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry Update(object entity)
        {
            lock (_syncObject)
            {
                // Update tracks the entity as Modified, so all its mapped columns are written at
                // the next save.
                return base.Update(entity);
            }
        }

        public override Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<TEntity> Update<TEntity>(TEntity entity)
        {
            lock (_syncObject)
            {
                return base.Update(entity);
            }
        }

        public override void UpdateRange(IEnumerable<object> entities)
        {
            lock (_syncObject)
            {
                base.UpdateRange(entities);
            }
        }

        public override void UpdateRange(params object[] entities)
        {
            lock (_syncObject)
            {
                base.UpdateRange(entities);
            }
        }

        #endregion Syncronized access Methods
        
        /// <summary>
        /// Leaves the context on an empty, freshly migrated database. Any entities callers still
        /// hold become untracked.
        /// </summary>
        public void ClearExistingDataBase()
        {
            // Detaching first means a later SaveChanges does not act on entries left over from the
            // dropped database.
            DetachAllEntities();

            // Deletes the whole database, not only its rows.
            Database.EnsureDeleted();
            // Migrate builds the schema with migration history, like the Migrate call in the
            // constructor.
            Database.Migrate();
        }

        private void DetachAllEntities()
        {
            // The four states are every tracked state except Detached. ToList copies the entries
            // because changing their state while enumerating the tracker would alter the sequence
            // being read.
            var changedEntriesCopy = ChangeTracker.Entries()
                .Where(e => e.State == EntityState.Added ||
                            e.State == EntityState.Modified ||
                            e.State == EntityState.Deleted ||
                            e.State == EntityState.Unchanged)
                .ToList();

            foreach (var entry in changedEntriesCopy)
            {
                // Each detach takes _syncObject through the Entry override. Monitor locks are
                // reentrant, so a caller already holding it on the same thread does not block.
                this.Entry(entry.Entity).State = EntityState.Detached;
            }
        }
    }
}
