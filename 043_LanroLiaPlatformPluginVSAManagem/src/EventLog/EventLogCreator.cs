/*
 * Turns LUN change notifications from the events bus into virtual-disk entries in the event log.
 * The constructor subscribes five handlers to the notifier. Each handler acts only on messages
 * whose SourceId is the local node, maps the payload to its expected args type, and logs an error
 * and stops when mapping yields null. Create and edit entries require the local node among the
 * LUN's appliances, and remove entries require it among the LUN's nodes; partner additions and
 * removals are written as creations and deletions without that check. Every entry goes through the
 * EventLog singleton, with metadata that names the volume as a virtualDisk entity.
 */
using System.Collections.Generic;
using System.Linq;
using NLog;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Storage.Management.EventsBus;
using LanroLia.Storage.Management.EventsBus.EventAdapters;
using LanroLia.Storage.Management.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement.EventLog
{
	internal class EventLogCreator
	{
		private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
		private ILunChangedNotifier _lunChangedNotifier;
		private IStorageApplianceIdentity _localNode;

		public EventLogCreator(
			ILunChangedNotifier lunChangedNotifier,
			IStorageApplianceIdentity localNode)
		{
			_lunChangedNotifier = lunChangedNotifier;
			_localNode = localNode;

			// Subscribing in the constructor means an instance starts writing entries as soon as
			// it is built.
			_lunChangedNotifier.OnLunCreated.OnEventReceived += OnLunCreated;
			_lunChangedNotifier.OnLunEdited.OnEventReceived += OnLunEdited;
			_lunChangedNotifier.OnLunRemoved.OnEventReceived += OnLunRemoved;
			_lunChangedNotifier.OnPartnersAdded.OnEventReceived += OnPartnersAdded;
			_lunChangedNotifier.OnPartnersRemoved.OnEventReceived += OnPartnersRemoved;
		}

		private void OnLunCreated(EventMessage eventMessage)
		{
			// Messages that come from other nodes are ignored, so each change is logged only by
			// its source node.
			if (eventMessage.SourceId == _localNode.Id)
			{
				var eventData = eventMessage.MapPayload<LunCreatedEventArgs>();
				// A null result means the payload did not map to LunCreatedEventArgs; the error
				// names the payload's runtime type.
				if (eventData == null)
				{
					_logger.Error($"Unsupported event data type. [EventKey: {eventMessage.EventKey}, SourceId: {eventMessage.SourceId}, PayloadType: {eventMessage.Payload?.GetType().FullName}]");
					return;
				}

				// Comparing with true treats a null Appliances list as no match, so nothing is
				// written in that case.
				if (eventData.Lun.Appliances?.Any(p => p.ApplianceId == _localNode.Id) == true)
				{
					WriteLunCreatedEvent(eventData.Lun.VolumeName);
				}
			}
		}


		private void OnLunEdited(EventMessage eventMessage)
		{
			if (eventMessage.SourceId == _localNode.Id)
			{
				var eventData = eventMessage.MapPayload<LunChangedEventArgs>();
				if (eventData == null)
				{
					_logger.Error($"Unsupported event data type. [EventKey: {eventMessage.EventKey}, SourceId: {eventMessage.SourceId}, PayloadType: {eventMessage.Payload?.GetType().FullName}]");
					return;
				}

				if (eventData.Lun.Appliances?.Any(p => p.ApplianceId == _localNode.Id) == true)
				{
					WriteLunEditedEvent(eventData.Lun.VolumeName);
				}
			}
		}

		private void OnLunRemoved(EventMessage eventMessage)
		{
			if (eventMessage.SourceId == _localNode.Id)
			{
				var eventData = eventMessage.MapPayload<LunRemovedEventArgs>();
				if (eventData == null)
				{
					_logger.Error($"Unsupported event data type. [EventKey: {eventMessage.EventKey}, SourceId: {eventMessage.SourceId}, PayloadType: {eventMessage.Payload?.GetType().FullName}]");
					return;
				}

				// Removal payloads list membership in LunParameters.Nodes and compare NodeId
				// there, rather than in Appliances.
				if (eventData.LunParameters.Nodes?.Any(p => p.NodeId == _localNode.Id) == true)
				{
					WriteLunRemovedEvent(eventData.LunParameters.VolumeName);
				}
			}
		}

		private void OnPartnersAdded(EventMessage eventMessage)
		{
			if (eventMessage.SourceId == _localNode.Id)
			{
				var eventData = eventMessage.MapPayload<LunPartnersAddedEventArgs>();
				if (eventData == null)
				{
					_logger.Error($"Unsupported event data type. [EventKey: {eventMessage.EventKey}, SourceId: {eventMessage.SourceId}, PayloadType: {eventMessage.Payload?.GetType().FullName}]");
					return;
				}

				// There is no membership check here: every local partner addition is logged as a
				// virtual-disk creation.
				WriteLunCreatedEvent(eventData.Lun.VolumeName);
			}
		}

		private void OnPartnersRemoved(EventMessage eventMessage)
		{
			if (eventMessage.SourceId == _localNode.Id)
			{
				var eventData = eventMessage.MapPayload<LunPartnersRemovedEventArgs>();
				if (eventData == null)
				{
					_logger.Error($"Unsupported event data type. [EventKey: {eventMessage.EventKey}, SourceId: {eventMessage.SourceId}, PayloadType: {eventMessage.Payload?.GetType().FullName}]");
					return;
				}

				// Every local partner removal is logged as a virtual-disk deletion.
				WriteLunRemovedEvent(eventData.LunParameters.VolumeName);
			}
		}

		private void WriteLunCreatedEvent(string lunName)
		{
			var meta = CreateMetadata(lunName);
			// CreateVirtualVolume is in GetSourceType's Storage group, so this write gets
			// SourceType "Storage".
			EventLog.Instance.WriteEntry(EEventCode.CreateVirtualVolume, meta, ELogEventSeverity.Info, Info.CREATE_VIRTUAL_DISK);
		}

		private void WriteLunRemovedEvent(string lunName)
		{
			var meta = CreateMetadata(lunName);
			EventLog.Instance.WriteEntry(EEventCode.DeleteVirtualVolume, meta, ELogEventSeverity.Info, Info.DELETE_VIRTUAL_DISK);
		}

		private void WriteLunEditedEvent(string lunName)
		{
			var meta = CreateMetadata(lunName);
			EventLog.Instance.WriteEntry(EEventCode.EditVirtualVolume, meta, ELogEventSeverity.Info, Info.EDIT_VIRTUAL_DISK);
		}

		private LanroLia.Common.Command.ICommandMetadata CreateMetadata(string lunName)
		{
			// The metadata carries the volume name as entity_name and marks the entity type as
			// virtualDisk.
			var additionalInfo = new Dictionary<string, string>
			{
				{ "entity_name", lunName },
				{ "entity_type_info", "virtualDisk" },
			};
			return PlatformPluginCommandMetadata.CreateMetadata(additionalInfo, false);
		}
	}
}
