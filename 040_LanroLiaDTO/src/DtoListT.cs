/*
 * These lists wrap each input element in a new DtoValue or DtoContainer when they are built.
 */
using System.Runtime.Serialization;

namespace LanroLia.DTO
{
	[DataContract]
	public class DtoValueList<TU> : DtoList<DtoValue<TU>> where TU : class, IConvertible

	{
		public DtoValueList(IEnumerable<TU> items) 
		{
			Items = items.Select(it => new DtoValue<TU>(it)).ToList();
		}

		public DtoValueList(List<Object> items)
		{
			// Elements that are not TU become wrappers holding null instead of failing.
			Items = items.Select(it => new DtoValue<TU>(it as TU)).ToList();
		}
	}

	[DataContract]
	public class DtoContainerList<TU> : DtoList<DtoContainer<TU>> where TU : class, new()

	{
		public DtoContainerList(IEnumerable<TU> items)
		{
			Items = items.Select(it => new DtoContainer<TU>(it)).ToList();
		}
	}
}
