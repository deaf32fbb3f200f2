using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models
{
	/// <summary>
	/// A bare status answer, serialised as {"status": value}.
	/// </summary>
	[Serializable]
	[DataContract]
	public class OperationResult<T>
	{
		[DataMember(Name = "status")]
		public T Status { get; }

		public OperationResult(T status)
		{
			Status = status;
		}
	}
}
