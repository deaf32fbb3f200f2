/*
 * Holds DTO items as a DTO itself, enumerable directly or through the typed GetItems accessor on
 * the non-generic base.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanroLia.DTO
{
	[DataContract]
	public abstract class DtoListBase<TUid> : DtoBase<TUid>
	{
		public abstract IEnumerable<T> GetItems<T>() where T : DtoBase<TUid>;

		protected DtoListBase() { }
	}

	[DataContract]
	public class DtoList<TItem, TUid> : DtoListBase<TUid>, IEnumerable<TItem>
	where TItem : DtoBase<TUid>
	{
		[DataMember]
		public List<TItem> Items;
		
		public DtoList(List<TItem> items)
		{
			// Keeps the caller's list itself, so later changes to it show here; null becomes an
			// empty list.
			Items = items ?? new List<TItem>();
		}
		
		public DtoList(IEnumerable<TItem> items)
		{
			// Copies the sequence, so the caller's collection stays separate.
			Items = items != null ? new List<TItem>(items) : new List<TItem>();
		}

		protected DtoList() { }

		public IEnumerator<TItem> GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		public override IEnumerable<T> GetItems<T>()
		{
			// Yields null unless Items casts to IEnumerable<T>, as when T is TItem or a base type
			// of it.
			return Items as IEnumerable<T>;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}
}
