using System;
using System.Runtime.Serialization;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;

namespace LanroLia.Platform.Plugin.VSAManagement.EventLog
{
	[DataContract]
	public class EventLogAddedEventArgs : EventArgs
	{
		/// <summary>
		/// Идентификатор сообщения/события
		/// </summary>
		[DataMember]
		public string Uid { get; private set; } = String.Empty;

		/// <summary>
		/// Идентификатор узла, с которого поступило событие
		/// </summary>
		[DataMember]
		public string NodeId { get; private set; } = String.Empty;

		/// <summary>
		/// Идентификатор последнего сообщения в последовательности
		/// </summary>
		[DataMember]
		public string LastEventUid { get; private set; } = String.Empty;

		/// <summary>
		/// Информация о событии
		/// </summary>
		[DataMember]
		public VsaEventLog Event { get; private set; }

		/// <summary>
		/// Used by the serializer; string properties stay empty and Event stays null until set.
		/// </summary>
		public EventLogAddedEventArgs()
		{
		}

		/// <summary>
		/// lastEventUid is the Uid of the previously announced event, or empty for the first one.
		/// </summary>
		public EventLogAddedEventArgs(string uid, string nodeId,
			string lastEventUid, VsaEventLog eventLog)
		{
			Uid = uid;
			NodeId = nodeId;
			LastEventUid = lastEventUid;
			Event = eventLog;
		}
	}
}
