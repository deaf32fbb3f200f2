/*
 * Saves a DTO graph through EF Core by deciding, for each object, whether to insert it or
 * overwrite its stored row, then walking its reference and collection navigations.
 * AddOrUpdateObject looks the object up by type and Uid: when a row exists and the object has
 * navigations, the stored copy is detached and the incoming object is marked Modified; a new
 * object is marked Added instead. RefreshChangesInCollections attaches children dropped from each
 * collection, then calls AddOrUpdateObject on every current child, so the walk recurses through
 * the graph. An entry already Added, Modified or Deleted is left alone, which ends repeat visits.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using LanroLia.DTO;

namespace LanroLia.Common.Storage.EF
{
    /// <summary>
    /// Operates SQLite with cascade changes between referenses. In additional it prevents cuncurrency conflict of changes.
    /// </summary>
    /// <typeparam name="TContext"> EF data base context </typeparam>
    public abstract class TransactionalCascadingUpdateStorageEF<TContext>
        : TransactionalStorageEF<TContext>
        where TContext : DbContext
    {
        public TransactionalCascadingUpdateStorageEF(string connectionString)
            : base(connectionString)
        {
        }

        protected override void AddOrUpdateObject<T, T2>(T dtoObject, DbContext context)
        {
            // Find returns an instance already tracked for this key, otherwise it queries the
            // database; null sends the object to the insert branch.
            var readObject = context.Find(dtoObject.GetType(), dtoObject.Uid);
            if (readObject != null)
            {
                var original = (T)readObject;
                var currentEntry = context.Entry(dtoObject);
                // An entry already Added, Modified or Deleted was handled earlier in this walk, so
                // it is skipped rather than processed again.
                if (currentEntry.State != EntityState.Unchanged && currentEntry.State != EntityState.Detached) return;
                var originEntry = context.Entry(original);
                if (currentEntry.References.Any() || currentEntry.Collections.Any())
                {
                    // References are compared while the stored copy is still tracked. Only then is
                    // it detached, because EF cannot track two instances with the same key when
                    // the incoming object is set to Modified.
                    RefreshChangesInReferences<T, T2>(currentEntry, originEntry, context);
                    originEntry.State = EntityState.Detached;
                    currentEntry.State = EntityState.Modified;  // To put new value into DB
                    RefreshChangesInCollections<T, T2>(currentEntry, originEntry, context);
                }
                else
                {
                    // With no navigations, the tracked stored copy takes the incoming scalar
                    // values, and EF flags only the properties whose values differ.
                    originEntry.CurrentValues.SetValues(dtoObject);
                }
            }
            else
            {
                var currentEntry = context.Entry(dtoObject);
                if (currentEntry.State != EntityState.Unchanged && currentEntry.State != EntityState.Detached) return;
                currentEntry.State = EntityState.Added; // To put new value into DB
                if (currentEntry.References.Any()) RefreshChangesInReferences<T, T2>(currentEntry, null, context);
                if(currentEntry.Collections.Any()) RefreshChangesInCollections<T, T2>(currentEntry, null, context);
                // Added is set again after both walks, so the entry ends as an insert whatever the
                // helpers left behind.
                currentEntry.State = EntityState.Added; // To put new value into DB
            }
        }
                
        protected override void RefreshChangesInCollections<T,T2>(EntityEntry<T> entry, EntityEntry<T> oldEntry, DbContext context)
        {
            // The navigations are copied to a list before the loop, because the recursive calls
            // below change tracking state.
            foreach (var child in entry.Collections.ToList())
            {
                // Null when the navigation itself is null, in which case only removals are handled
                // and no children are visited.
                var currentChildrenCollection = child.CurrentValue?.Cast<T>().ToList();

                HandleChangingEntityInCollection<T,T2>(child, currentChildrenCollection, oldEntry, context);

                if (currentChildrenCollection != null)
                    foreach (var descendant in currentChildrenCollection)
                    {
                        // Self-referencing collections, where the element type equals the owner's
                        // type, are not walked further.
                        if (!ForbidContinueRecursively(entry, child))
                        {
                            if (descendant != null) AddOrUpdateObject<T,T2>(descendant, context);
                        }
                    }
            }
        }
        private void HandleChangingReferenceEntity<T, T2>(ReferenceEntry child, EntityEntry<T> entry, EntityEntry<T> oldEntry)
            where T : DtoBase<T2>
        {
            var currentValue = child.CurrentValue;
            // Picks the same navigation on the stored entry and loads it so its database value can
            // be compared.
            var originChild = oldEntry?.References?.FirstOrDefault(p => p.Metadata.Equals(child.Metadata));
            originChild?.Load();
            var dbValue = originChild?.CurrentValue;
            // When the declaring type has a shadow property, the stored entry is detached and the
            // incoming one is tracked as Modified instead.
            if (originChild?.Metadata.DeclaringEntityType.GetProperties().Any(p => p.IsShadowProperty()) ?? false)
            {
                oldEntry.State = EntityState.Detached;
                entry.State = EntityState.Modified;
            }
            // A reference comparison: a different instance from the stored one flags the
            // navigation as modified.
            if (dbValue != null && dbValue != currentValue)
            {
                child.IsModified = true;
            }
        }

        private void HandleChangingEntityInCollection<T, T2>(CollectionEntry collection, List<T>? currentChildrenCollection , EntityEntry<T>? oldEntry, DbContext context)
            where T :  DtoBase<T2> 
        {
            if (oldEntry != null)
            {
                CollectionEntry?
                originChild = oldEntry.Collections.FirstOrDefault(p => p.Metadata.Equals(collection.Metadata));
                if (originChild != null)
                {
                    if (originChild is { IsLoaded: false })
                        ((NavigationEntry)originChild).Load();
                    var originChildrenCollectionValue = originChild?.CurrentValue?.Cast<T>().ToList();
                    // Keeps stored children whose Uid is absent from the current list, or all of
                    // them when the list is null. Example: stored Uids 1, 2, 3 and current Uids 2,
                    // 3, 4 leave only the child with Uid 1.
                    var originChildrenCollection = currentChildrenCollection == null ? originChildrenCollectionValue : originChildrenCollectionValue?.Where(original => !currentChildrenCollection.Any(current => current.Uid.Equals(original.Uid))).ToList();
                    if (originChildrenCollection != null)
                        foreach (var obj in originChildrenCollection)
                        {
                            // Each dropped child is attached and the collection is flagged
                            // modified, so the change is included on save.
                            context.Attach(obj);
                            originChild!.IsModified = true;
                        }
                }
            }
        }

        /// <summary>
        /// Returns true when the collection's element type equals the owning entity's type. Recursion
        /// into that collection is then skipped.
        /// </summary>
        private bool ForbidContinueRecursively(EntityEntry entry, CollectionEntry collection)
        {
            var childrenType = collection.Metadata.TargetEntityType.ClrType;
            return entry.Metadata.ClrType == childrenType;
        }
    }
}
