/*
 * Wraps one reference-type object as a DtoBase, which code can read untyped through Value or typed
 * through GetValue, with implicit conversions to and from the wrapped type.
 */
using System.Runtime.Serialization;

namespace LanroLia.DTO
{
	[DataContract]
	[Serializable]
	public abstract class DtoContainer : DtoBase
	{
		public abstract T GetValue<T>() where T: class, new();

		public abstract object Value { get; }

		protected DtoContainer()
			: base()
		{
		}
	}

	[DataContract]
	[Serializable]
	public class DtoContainer<T> : DtoContainer where T : class, new()
	{
		[IgnoreDataMember]
		private T _value = default(T);

		public DtoContainer(T value)
			: base()
		{
			_value = value;
		}

		/// <summary>
		/// Because this uses as, asking for a type the stored object is not gives null instead of
		/// throwing.
		/// </summary>
		public override TU GetValue<TU>() => _value as TU;

		public static implicit operator DtoContainer<T>(T obj)
		{
			return new DtoContainer<T>(obj);
		}

		public static implicit operator T(DtoContainer<T> t)
		{
			return t._value;
		}

		public override object Value
		{
			get
			{
				return _value;
			}
		}
    }
}
