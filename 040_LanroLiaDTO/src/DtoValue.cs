/*
 * Wraps one convertible value as a DtoBase, serialized under the member name "value".
 */
using System.Runtime.Serialization;

namespace LanroLia.DTO
{
	[DataContract]
	[Serializable]
	public class DtoValue<T> : DtoBase where T: IConvertible
	{
		[DataMember(Name = "value")]
		public T Value { get; set; }

		public DtoValue() {
		}	

		public DtoValue(T value)
		{
			Value = value;
		}
	}
}
