/*
 * Provides generic Entity Framework Core storage for DtoBase entities keyed by Uid. Reads start
 * from SetWithIncludes, which eagerly includes the paths from GetIncludePaths and then applies
 * filters, ordering and paging before materialising a list. Writes run inside ExecuteInTransaction
 * or its async variant, which supply the context each lambda works on. Overloads without a key
 * type forward to the generic versions with a string key. SaveObject chooses between insert and
 * update through AddOrUpdateObject, and BindChangeTracker stores a tracker and returns this
 * instance so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using LanroLia.Common.Storage.ChangeTracker;
using LanroLia.DTO;

namespace LanroLia.Common.Storage.EF
{
	public abstract partial class TransactionalStorageEF<TContext> : StorageTransactionExecutorEF<TContext>, IPersistStorage where TContext : DbContext
    {
	    private IChangeTracker _changeTracker;
	    
		public TransactionalStorageEF(string connectionString) : base(connectionString)
		{
		}

        public int Count<T, T2>() where T : DtoBase<T2>
        {
            return SetWithIncludes<T, T2>().Count();
        }

        public T LoadObject<T>(string dtoUid) where T : DtoBase
        {
            return LoadObject<T, string>(dtoUid);
        }

        public T LoadObject<T, T2>(T2 dtoUid) where T : DtoBase<T2>
        {
            var query = SetWithIncludes<T, T2>();
            var parameter = Expression.Parameter(typeof(T), "entry");
	        
	        // Builds the predicate entry => entry.Uid.Equals((object)dtoUid) as an expression
	        // tree, so the lookup compiles for any key type T2 without needing an == operator on
	        // T2.
	        var equalExpression = Expression.Call(Expression.Property(parameter, typeof(DtoBase<T2>).GetMethod("get_Uid", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null)), typeof(object).GetMethod("Equals", new[] { typeof(object) }), Expression.Convert(Expression.Constant(dtoUid, typeof(T2)), typeof(object)));
	        var lambda = Expression.Lambda<Func<T, bool>>(equalExpression, parameter);
	        // FirstOrDefault yields null when no row has the given Uid.
	        var obj = query.Where(lambda).FirstOrDefault();

            return obj;
		}

		public List<T> LoadObjectsAsNoTracking<T>(Expression<Func<T, bool>> whereFilter = null, Expression<Func<T, object>> orderByAscExpression = null, Expression<Func<T, object>> orderByDescExpression = null, int take = 0, int skip = 0) where T : DtoBase
		{
			return LoadObjects<T, string>(whereFilter, orderByAscExpression, orderByDescExpression, take, skip);
		}
		
		public List<T> LoadObjects<T>() where T : DtoBase
		{
			return LoadObjects<T, string>();
		}

		public List<T> LoadObjects<T, T2>() where T : DtoBase<T2>
		{
            var query = SetWithIncludes<T, T2>();
			if (query == null) return null;
			var objects = query.ToList();

            return objects;
        }

		public IQueryable<T> SetWithIncludes<T, T2>() where T : DtoBase<T2>
        {
            // Each call creates its own context, and the returned query stays bound to it until it
            // is enumerated.
            var context = CreateDbContext();

            return context.Set<T>().Include(context.GetIncludePaths(typeof(T)));
        }
        
        public IQueryable<T> SetWithIncludes<T, T2>(TContext context) where T : DtoBase<T2>
        {
            return context.Set<T>().Include(context.GetIncludePaths(typeof(T)));
        }
        
		public List<T> LoadObjects<T>(Expression<Func<T, bool>> whereFilter = null, Expression<Func<T, object>> orderByAscExpression = null, Expression<Func<T, object>> orderByDescExpression = null, int take = 0, int skip = 0) where T : DtoBase
		{
			return LoadObjects<T, string>(whereFilter, orderByAscExpression, orderByDescExpression, take, skip);
		}

		public List<T> LoadObjects<T, T2>(Expression<Func<T, bool>> whereFilter = null, Expression<Func<T, object>> orderByAscExpression = null, Expression<Func<T, object>> orderByDescExpression = null, int take = 0, int skip = 0) where T : DtoBase<T2>
		{
			var query = SetWithIncludes<T, T2>();

			// Apply Filter
			if (whereFilter != null)
			{
				query = query.Where(whereFilter);
			}

			// Apply Order by ASC
			if (orderByAscExpression != null)
			{
				// If both orderings are given, OrderByDescending runs last and replaces this as
				// the primary sort order.
				query = query.OrderBy(orderByAscExpression);
			}

			// Apply Order by DESC
			if (orderByDescExpression != null)
			{
				query = query.OrderByDescending(orderByDescExpression);
			}
			
			// Skip is applied before Take, so skip = 20 and take = 10 returns rows 21 to 30; zero
			// or negative values turn either step off.
			if (skip > 0)
			{
				query = query.Skip(skip);
			}

			if (take > 0)
			{
				query = query.Take(take);
			}
			
			var objects = query
                .ToList();

			return objects;
		}

		public void SaveObject(DtoBase dtoObject)
		{
			SaveObject<DtoBase, string>(dtoObject);
		}
		
		public void UpdateObject(DtoBase dtoObject)
		{
			UpdateObject<DtoBase, string>(dtoObject);
		}

		public void RemoveObject<T>(string dtoUid) where T : DtoBase
		{
			RemoveObject<T, string>(dtoUid);
		}

		public void SaveObject<T, T2>(T dtoObject) where T : DtoBase<T2>
		{
			Logger.Trace($"Start waiting lock in insert objectId = {dtoObject.Uid}");
			ExecuteInTransaction(context =>
			{
				// Automatic change detection is turned off while the entity graph is attached and
				// turned back on to its earlier setting after SaveChanges.
				var autoDetect = context.ChangeTracker.AutoDetectChangesEnabled;
				context.ChangeTracker.AutoDetectChangesEnabled = false;
				Logger.Trace($"Start lock in insert objectId = {dtoObject.Uid}");
				Logger.Trace($"Start add/update object in insert objectId = {dtoObject.Uid}");
				AddOrUpdateObject<T, T2>(dtoObject, context);
				Logger.Trace($"End add/update object in insert objectId = {dtoObject.Uid}");
				Logger.Trace($"Start save object in insert objectId = {dtoObject.Uid}");
				context.SaveChanges();
				Logger.Trace($"End save object in insert objectId = {dtoObject.Uid}");
				context.ChangeTracker.AutoDetectChangesEnabled = autoDetect;

				Logger.Debug($"End lock in insert objectId = {dtoObject.Uid}");
			});
		}

		public virtual IPersistStorage BindChangeTracker(IChangeTracker changeTracker)
		{
			_changeTracker = changeTracker;

			return this;
		}

		/// <summary>
		/// Find checks tracked entities first and then the database, using the object's runtime
		/// type and Uid. An existing row is either replaced by the incoming graph or has its scalar
		/// values overwritten. A missing row is inserted.
		/// </summary>
		protected virtual void AddOrUpdateObject<T, T2>(T dtoObject, DbContext context) where T : DtoBase<T2>
		{
			var currentObject = context.Find(dtoObject.GetType(), dtoObject.Uid);

			if (currentObject != null)
			{
				var currentObjectT = (T)currentObject;
				var changes = context.Entry(dtoObject);
				// If the incoming object is already tracked as Added, Modified or Deleted, nothing
				// is changed.
				if (changes.State != EntityState.Unchanged && changes.State != EntityState.Detached) return;
				var currentEntry = context.Entry(currentObjectT);
				// When navigations exist, the loaded copy is detached and the incoming object is
				// marked Modified, so the reference and collection helpers can work on its graph.
				if(changes.References.Any() || changes.Collections.Any())
				{
					currentEntry.State = EntityState.Detached;
					changes.State = EntityState.Modified;
					RefreshChangesInReferences<T, T2>(changes, currentEntry, context);
					RefreshChangesInCollections<T, T2>(changes, currentEntry, context);
					return;
				}
				// With no navigations, only the scalar values are copied onto the tracked row, and
				// EF writes just the columns that differ.
				currentEntry.CurrentValues.SetValues(dtoObject);
			}
			else
			{
				var changes = context.Entry(dtoObject);
				if (changes.State != EntityState.Unchanged && changes.State != EntityState.Detached) return;
				changes.State = EntityState.Added;
				if (changes.References.Any())
				{
					RefreshChangesInReferences<T, T2>(changes, null, context);
				}
				if (changes.Collections.Any())
				{
					RefreshChangesInCollections<T, T2>(changes, null, context);
				}
				// Added is set again after the helpers run, so the root leaves in the Added state
				// whatever they did to it.
				changes.State = EntityState.Added;
			}
		}

		/// <summary>
		/// Returns true when a collection holds elements of the entry's own type, as in a
		/// self-referencing parent and children relation.
		/// </summary>
		private bool ForbidContinueRecursively(EntityEntry entry, CollectionEntry collection)
		{
			var forbidType = collection.Metadata.TargetEntityType.ClrType;

			return entry.Metadata.ClrType == forbidType;
		}
		
		public void UpdateObject<T, T2>(T dtoObject) where T : DtoBase<T2>
		{
			ExecuteInTransaction(context =>
			{
				Logger.Debug($"Start lock in update objectId = {dtoObject.Uid}");
				// Unlike SaveObject, this path never inserts. It copies values onto the found row,
				// or throws KeyNotFoundException when no row exists.
				var currentObject = context.Find(dtoObject.GetType(), dtoObject.Uid);
				if (currentObject != null)
				{
					var currentObjectT = (T) currentObject;
					var entryCurrent = context.Entry(currentObjectT);
					entryCurrent.CurrentValues.SetValues(dtoObject);
					context.SaveChanges();
					Logger.Debug($"End lock in update objectId = {dtoObject.Uid}");
				}
				else
				{
					throw new KeyNotFoundException($"Object not found!");
				}
			});
		}

		public void RemoveObject<T, T2>(T2 dtoUid) where T : DtoBase<T2>
		{
			ExecuteInTransaction(context =>
			{
				// Find looks up by primary key, so dtoUid must match the key's type and shape.
				var obj = context.Find<T>(dtoUid);

				if (obj != null)
				{
					context.Remove(obj);
					context.SaveChanges();
				}
				else
				{
					throw new KeyNotFoundException($"Object not found! Uid: {dtoUid}");
				}
			});
		}
		
		public Task<int> RemoveAsync<T, T2>(Expression<Func<TContext, IQueryable<T>, IQueryable<T>>> filter) where T : DtoBase<T2>
		{
			return ExecuteInTransactionAsync(async context =>
			{
				var sw = System.Diagnostics.Stopwatch.StartNew();
				
				var dbSet = context.Set<T>();
				// The caller's filter is compiled and invoked with the context and the entity set
				// to produce the query that selects the rows to delete.
				var result = filter.Compile()(context, dbSet);
				result.ToQueryString();
				// ExecuteDeleteAsync deletes the matching rows in one database statement without
				// loading or tracking them, and returns the number of rows affected.
				var removedCount = await result.ExecuteDeleteAsync();
				sw.Stop();
				return removedCount;
			});
		}
	}
}
