/*
 * Wraps any class instance as a DTO with a Uid, and a sequence of such instances as a DtoList of
 * wrappers; implicit conversions let a T and its container stand in for each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LanroLia.DTO
{
	[Serializable]
	[DataContract]
	public abstract class DtoContainerBase<TUid> : DtoBase<TUid>
	{
		protected DtoContainerBase() {}
		public abstract T GetValue<T>() where T : class, new();
		public abstract object Value { get; }
	}

	[Serializable]
	[DataContract]
	public class DtoContainerBase<T, TUid> : DtoContainerBase<TUid>
	where T : class, new()
	{
		private T _value;

		public override TU GetValue<TU>()
		{
			// Returns null when the stored value is null or is not a TU, rather than throwing.
			return _value as TU;
		}

		public override object Value => _value;

		public DtoContainerBase(T value)
		{
			_value = value;
		}

		public static implicit operator DtoContainerBase<T, TUid>(T obj)
		{
			return new DtoContainerBase<T, TUid>(obj);
		}

		public static implicit operator T(DtoContainerBase<T, TUid> t)
		{
			return t._value;
		}
	}

	/// <summary>
	/// Each item is wrapped eagerly into a fresh list that is passed to DtoList.
	/// </summary>
	[DataContract]
	public class DtoContainerList<TU, TUid> : DtoList<DtoContainerBase<TU, TUid>, TUid>
		where TU : class, new()
	{
		public DtoContainerList(IEnumerable<TU> items) : base(items.Select(it => new DtoContainerBase<TU, TUid>(it)).ToList())
		{ }
	}
}
