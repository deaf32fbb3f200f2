using System;
using System.Runtime.Serialization;

namespace LanroLia.DTO
{
	public interface IDtoBase
	{
		public object GetUid();
	}

	[Serializable]
	[DataContract]
	public abstract class DtoBase<TUid> : IDtoBase
	{
		/// <summary>
		/// Value-type identifiers come back boxed, so callers must cast or unbox.
		/// </summary>
		public object GetUid()
		{
			return Uid;
		}

		[DataMember]
		public TUid Uid { get; set; }

		protected DtoBase()
		{
		}
	}
}
