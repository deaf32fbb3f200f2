/*
 * Keeps a list of DtoBase items in the serialized Items field and exposes it as a typed enumerable
 * or, through the untyped base, as items of a type the caller picks.
 */
using System.Collections;
using System.Runtime.Serialization;

namespace LanroLia.DTO
{
	[DataContract]
	public abstract class DtoList : DtoBase
	{
		public abstract IEnumerable<T> GetItems<T>() where T:DtoBase;
	}

	[DataContract]
	public class DtoList<TItem>: DtoList, IEnumerable<TItem> where TItem: DtoBase
	{
		[DataMember]
		public List<TItem> Items;

		public DtoList(List<TItem> items)
		{
			// The given list is stored by reference, while null becomes an empty list.
			Items = items ?? new List<TItem>();
		}

		public DtoList(IEnumerable<TItem> items)
		{
			Items = items != null ? new List<TItem>(items) : new List<TItem>();
		}

		/// <summary>
		/// Items stays null here until a subclass assigns it.
		/// </summary>
		protected DtoList() : base()
		{
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		public override IEnumerable<T> GetItems<T>()
		{
			// Returns null unless List<TItem> converts to IEnumerable<T>, which holds when TItem
			// is T or derives from it.
			return Items as IEnumerable<T>;
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
