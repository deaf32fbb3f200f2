using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using LanroLia.DTO;

namespace LanroLia.Common.Storage.EF
{
	public abstract partial class TransactionalStorageEF<TContext>
	{
		/// <summary>
		/// Adds or updates every referenced object that has a Uid.
		/// </summary>
		protected virtual void RefreshChangesInReferences<T, T2>(EntityEntry<T> entry, EntityEntry<T> oldEntry, DbContext context) where T : DtoBase<T2>
		{
			foreach (var reference in entry.References.ToList())
			{
				if (reference.CurrentValue is T value && value.Uid != null)
				{
					AddOrUpdateObject<T, T2>(value, context);
				}
			}
		}

		/// <summary>
		/// Adds or updates every object of the entry's collections, except collections of the entry's own type.
		/// </summary>
		protected virtual void RefreshChangesInCollections<T, T2>(EntityEntry<T> entry, EntityEntry<T> oldEntry, DbContext context) where T : DtoBase<T2>
		{
			foreach (var collection in entry.Collections.ToList())
			{
				if (collection.CurrentValue == null || ForbidContinueRecursively(entry, collection))
				{
					continue;
				}

				foreach (var value in collection.CurrentValue.OfType<T>().ToList())
				{
					AddOrUpdateObject<T, T2>(value, context);
				}
			}
		}
	}
}
