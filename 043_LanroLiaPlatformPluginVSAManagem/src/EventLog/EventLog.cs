/*
 * Records plugin events through a platform event logger and serves paged event lists for the local
 * node, for a named remote node or for all nodes. Initialize must run before use: it gets the
 * logger, subscribes OnWriteEventHandler to its write notifications and stores the providers.
 * Until then, WriteEntry does nothing. Each written entry is mapped to a VsaEventLog that carries
 * the local node's name and id. It is then forwarded to the changed-event messenger and chained to
 * the previous message through _lastEventLogMessageUid. GetEvents routes by node id: an empty id
 * means all nodes, the local id means a local read, and any other id goes to the remote provider.
 */
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.EventLog;
using LanroLia.Common.Log;
using LanroLia.Common.Services;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.Plugin.VSAManagement.EventLog
{
	internal class EventLog : Singleton<EventLog>
	{
		private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

		/// <summary>
		/// Identity passed to logService.GetLogger so that entries written here are attributed to
		/// this plugin as their source.
		/// </summary>
		private EventSourceIdentity EventSourceInfo = new EventSourceIdentity(
			"A1C21C60-1D40-4482-BB6D-6C3F9E831AC1",
			"VSAPlugin"
		);

		private IRemoteEventsProvider _remoteEventsProvider;
		private GetLocalAppliance _getLocalAppliance;
		/// <summary>
		/// Uid of the last event forwarded to the messenger, empty before the first one; it is sent
		/// as LastEventUid with the next message so consecutive messages form a chain.
		/// </summary>
		private string _lastEventLogMessageUid = string.Empty;
		private IEventLogChangedEventMessenger _eventLogChangedEventMessenger;
		private LanroLia.Common.EventLog.EventLogger _eventLogger;

		/// <summary>
		/// Invokes the delegate on every access, so each call sees the appliance the delegate
		/// returns at that moment.
		/// </summary>
		private IStorageAppliance _localStorageAppliance => _getLocalAppliance();

		/// <summary>
		/// A new array is built on each read; codes listed here are classified as "Appliance" by
		/// GetSourceType.
		/// </summary>
		private IReadOnlyCollection<EEventCode> ApplianceEvents
		{
			get
			{
				return new[]
				{
					EEventCode.ChangePowerState,
					EEventCode.ChangeTimeZone,
					EEventCode.ChangeHostName,
					EEventCode.ChangeUserPassword,
					EEventCode.EditUser,
					EEventCode.CreateUser,
					EEventCode.RemoveUser,
					EEventCode.CreateUserError,
					EEventCode.RemoveUserError,
					EEventCode.RegisterUserAccessRules,
					EEventCode.UserAccessChanged,
					EEventCode.UserAccessChangingError,
					EEventCode.CreateGroup,
					EEventCode.EditGroup,
					EEventCode.EditGroupError,
					EEventCode.AllowConnectUserViaSSH,
					EEventCode.ForbidConnectUserViaSSH,
					EEventCode.EnableSSH,
					EEventCode.GrandSudoPrivileges,
					EEventCode.RemoveSudoPrivileges,
					EEventCode.ExternalEvent,
					EEventCode.RemoveGroup,
					EEventCode.RemoveGroupError,
					EEventCode.AvailableNewVersion,
					EEventCode.AddAppliance,
					EEventCode.FileSharesSMBUserAdded,
					EEventCode.FileSharesSMBUserAdditionFailed,
					EEventCode.FileSharesSMBUserRemoved,
					EEventCode.FileSharesSMBUserRemovingFailed,
					EEventCode.FileSharesSMBUserChanged,
					EEventCode.FileSharesSMBUserChangeFailed
				};
			}
		}

		public void Initialize(ILogEventsService logService, IRemoteEventsProvider remoteEventsProvider, 
			GetLocalAppliance getLocalApplianceFunc, IEventLogChangedEventMessenger eventLogChangedEventMessenger)
		{
			// Calls after the first one are ignored, which keeps a single OnWriteEvent
			// subscription so an entry is not forwarded twice.
			if (_eventLogger != null)
				return;

			_eventLogger = logService.GetLogger(EventSourceInfo);
			_eventLogChangedEventMessenger = eventLogChangedEventMessenger;
			_eventLogger.OnWriteEvent += OnWriteEventHandler;
			_getLocalAppliance = getLocalApplianceFunc;
			_remoteEventsProvider = remoteEventsProvider;
		}

		/// <summary>
		/// Запись события в лог событий через платформенный лог V2
		/// </summary>
		public void WriteEntry(EEventCode eventCode, ICommandMetadata metadata, ELogEventSeverity severity = ELogEventSeverity.Info, params object[] args)
		{
			// The source type comes from the event code. GetSourceType throws
			// NotSupportedException for codes outside its three groups, and it does so before
			// anything is written.
			var namedParameters = new NamedParameters
			{
				new NamedParameter("SourceType", GetSourceType(eventCode))
			};

			// Before Initialize, _eventLogger is null and the entry is silently dropped; args are
			// handed over as localization arguments.
			_eventLogger?.WriteEntry((ulong)eventCode, severity, metadata, namedParameters, localizeArgs: args);
		}

		/// <summary>
		/// Takes the caller's SourceType as given and skips GetSourceType, so this overload accepts
		/// any event code.
		/// </summary>
		public void WriteEntry(string sourceType, EEventCode eventCode, ICommandMetadata metadata, ELogEventSeverity severity = ELogEventSeverity.Info, params object[] args)
		{
			var namedParameters = new NamedParameters
			{
				new NamedParameter("SourceType", sourceType)
			};

			_eventLogger?.WriteEntry((ulong)eventCode, severity, metadata, namedParameters, localizeArgs: args);
		}

		public Task<DtoCollectionPage<VsaEventLog>> GetEvents(DtoPaginationParams pagination, string nodeId, ICommandContext context)
		{
			// A null or empty node id requests the merged list from every node.
			if (string.IsNullOrEmpty(nodeId))
				return GetEventsFromAllNodes(pagination, context);

			// string.Equals is an ordinal, case-sensitive comparison; local reads are synchronous
			// and returned as an already completed task.
			if (nodeId.Equals(_localStorageAppliance.Id))
			{
				return Task.FromResult(GetLocalEvents(pagination));
			}
			return _remoteEventsProvider.GetRemoteEvents(pagination, nodeId, context);
		}

		private VsaEventLog MapEvent(DtoEvent dtoEvent)
		{
			// Stamps the event with the local node id and then appends the local initiator
			// parameters.
			var plEvent = VsaEventLog.CreateInstance(_localStorageAppliance.Id, dtoEvent);
			return AddLocalInitiatorData(ref plEvent);
		}

		private Task<DtoCollectionPage<VsaEventLog>> GetEventsFromAllNodes(DtoPaginationParams pagination,
			ICommandContext context)
		{
			// The aggregator gets GetLocalEvents as a delegate for the local part, and the remote
			// provider for the rest.
			var eventAggregator = new EventsAllNodesAggregator(_remoteEventsProvider, GetLocalEvents);
			return eventAggregator.GetEvents(pagination, context);
		}

		private void OnWriteEventHandler(WriteEventArgs eventArgs)
		{
			// A fresh id identifies this message; it is different from the event's own Uid, which
			// becomes the chain link.
			var messageUid = Guid.NewGuid().ToString();
			var nodeId = _localStorageAppliance.Id;
			var plEvent = MapEvent(eventArgs.EventInfo.GetDto());

			var eventArg = new EventLogAddedEventArgs(messageUid, nodeId, _lastEventLogMessageUid, plEvent);
			// The returned task is not awaited, so the chain link below is updated without waiting
			// for delivery.
			_eventLogChangedEventMessenger.RaiseEventLogAddedAsync(eventArg);
			// Stores the event Uid, not messageUid; the next message reports it as LastEventUid.
			_lastEventLogMessageUid = plEvent.Uid.ToString();
		}

		private DtoCollectionPage<VsaEventLog> GetLocalEvents(DtoPaginationParams pagination)
		{
			_logger.Debug("Get local events. Pagination: " + SensitiveDataHelper.ToJsonNew(pagination));

			// A missing Order, PageSize or PageNumber takes its type's default value. With no
			// logger, an empty page is used.
			var events = _eventLogger?.GetEvents(
							pagination.Order.GetValueOrDefault() == DtoOrderType.Asc,
							pagination.PageSize.GetValueOrDefault(),
							pagination.PageNumber.GetValueOrDefault())
						?? new DtoCollectionPage<DtoEvent>();

			// Page size, number and total row count are copied from the logger's page, and only
			// the items are mapped.
			return new DtoCollectionPage<VsaEventLog>(events.Select(MapEvent),
				events.PageSize, events.PageNumber, events.TotalRowCount);
		}

		private DtoCollectionPage<VsaEventLog> AddLocalInitiatorData(DtoCollectionPage<VsaEventLog> events)
		{
			foreach (var eventLog in events)
			{
				eventLog.Parameters = AddLocalInitiatorData(eventLog.Parameters);
			}
			return events;
		}

		/// <summary>
		/// Changes the passed event in place by replacing its Parameters, and returns that same
		/// object.
		/// </summary>
		private VsaEventLog AddLocalInitiatorData(ref VsaEventLog eventLog)
		{
			eventLog.Parameters = AddLocalInitiatorData(eventLog.Parameters);
			return eventLog;
		}

		private List<DtoEventParameter> AddLocalInitiatorData(List<DtoEventParameter> eventParameters)
		{
			IEnumerable<DtoEventParameter> toAdd = new[]
			{
				new DtoEventParameter("node_name", _localStorageAppliance.HostName),
				new DtoEventParameter("node_id", _localStorageAppliance.Id),
			};

			// Union keeps the existing parameters first and appends node_name and node_id. It
			// drops duplicates according to DtoEventParameter's equality, and it throws if
			// eventParameters is null.
			return eventParameters.Union(toAdd).ToList();
		}

		/// <summary>
		/// Sorts by DateUtc only for Asc or Desc; any other Order leaves the list in its given
		/// order.
		/// </summary>
		private IEnumerable<VsaEventLog> PaginateEvents(List<VsaEventLog> events, DtoPaginationParams pagination)
		{
			var allEvents = events.AsEnumerable();

			if (pagination.Order == DtoOrderType.Asc)
			{
				allEvents = allEvents.OrderBy(p => p.DateUtc);
			}
			else if (pagination.Order == DtoOrderType.Desc)
			{
				allEvents = allEvents.OrderByDescending(p => p.DateUtc);
			}

			// With PageNumber 3 and PageSize 20, skip is 40. Page 1 or 0 gives no skip, and a null
			// operand makes skip null, which fails the check below.
			var skip = (pagination.PageNumber - 1) * pagination.PageSize;
			if (skip > 0)
				allEvents = allEvents.Skip((int)skip);

			// A PageSize of null or 0 returns every remaining event.
			if (pagination.PageSize > 0)
				allEvents = allEvents.Take((int)pagination.PageSize);

			return allEvents;
		}

		private string GetSourceType(EEventCode eventCode)
		{
			// Network adapter changes are checked first and map to "Network".
			if (eventCode == EEventCode.ChangeNetworkAdapter)
				return "Network";

			if (IsApplianceEvent(eventCode))
				return "Appliance";
			if (
				eventCode == EEventCode.CreatePool ||
				eventCode == EEventCode.CreateVirtualVolume ||
				eventCode == EEventCode.DeletePool ||
				eventCode == EEventCode.DeleteVirtualVolume ||
				eventCode == EEventCode.EditVirtualVolume ||
				eventCode == EEventCode.EditPool ||
				eventCode == EEventCode.UserHasGotExclusiveAccessToVolume ||
				eventCode == EEventCode.CreateStorageVolume ||
				eventCode == EEventCode.ChangeAccessRight
				)
				return "Storage";

			// Any code outside the Network, Appliance and Storage groups is rejected here.
			throw new NotSupportedException($"Type {Enum.GetName(typeof(EEventCode), eventCode)} not supported.");
		}

		private bool IsApplianceEvent(EEventCode eventCode)
		{
			return ApplianceEvents.Contains(eventCode);
		}
	}
}
