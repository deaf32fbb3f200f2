/*
 * Exposes each DtoBase's Uid as a plain object through the non-generic IDtoBase interface.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.DTO
{
	public interface IDtoBase
	{
		public object GetUid();
	}

	[Serializable]
	public abstract partial class DtoBase<T> : IDtoBase
	{
		public object GetUid()
		{
			return Uid;
		}
	}
}
