/*
 * Writes this plugin's audit events to a shared event logger and reads them back: from the local
 * log, from one remote node, or merged across all nodes. Initialize must run before anything else;
 * until then writes are skipped and local reads come back empty. Each written entry carries a
 * SourceType option, either worked out from the event code or given by the caller. Paged reads are
 * routed by node id: an empty id merges local and remote pages, the local appliance id reads the
 * local log, and any other id goes to the remote provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.EventLog;
using LanroLia.Common.Log;
using LanroLia.Common.Parameters;
using LanroLia.Common.Services;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Utils;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// Supplies this node's appliance; it is called on every read of _localStorageAppliance, so the
    /// host name and id are fetched again each time.
    /// </summary>
    internal delegate IStorageAppliance GetLocalAppliance();

    /// <summary>
    /// Members are numbered from 1 upward in declaration order, and that number is what gets
    /// stored, so inserting or reordering members changes the codes of existing entries. Every
    /// member must also be classified in GetSourceType, or the first WriteEntry overload throws.
    /// </summary>
    internal enum EEventCode : UInt64
    {
        CreatePool = 1,
        EditPool,
        DeletePool,
        CreateStorageVolume,
        CreateVirtualVolume,
        DeleteVirtualVolume,
        ChangeAccessRight,
        UserHasGotExclusiveAccessToVolume,
        ChangeNetworkAdapter,
        ChangeTimeZone,
        ChangeHostName,
        ChangePowerState,
        AllowConnectUserViaSSH,
        ForbidConnectUserViaSSH,
        EnableSSH,
	    GrandSudoPrivileges,
	    RemoveSudoPrivileges,
        ExternalEvent,
        CreateUser,
        EditUser,
        ChangeUserPassword,
        UserAccessChanged,
        UserAccessChangingError,
        RemoveUser,
        CreateUserError,
        RemoveUserError,
        RegisterUserAccessRules,
        CreateGroup,
        EditGroup,
        EditGroupError,
        RemoveGroup,
        RemoveGroupError,
        AvailableNewVersion,
        AddAppliance,
        FileSharesSMBUserAdded,
        FileSharesSMBUserAdditionFailed,
        FileSharesSMBUserRemoved,
        FileSharesSMBUserRemovingFailed,
        FileSharesSMBUserChanged,
        FileSharesSMBUserChangeFailed,
    }

    internal class EventLog : Singleton<EventLog>
    {
        private IRemoteEventsProvider _remoteEventsProvider;
        private GetLocalAppliance _getLocalAppliance;
        private EventLogger _eventLogger;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        
        /// <summary>
        /// Fixed identity handed to GetLogger, which selects this plugin's log.
        /// </summary>
        private EventSourceIdentity EventSourceInfo = new EventSourceIdentity("A1C21C60-1D40-4482-BB6D-6C3F9E831AC1", "VSAPlugin");

        private IStorageAppliance _localStorageAppliance => _getLocalAppliance();

        /// <summary>
        /// Codes that GetSourceType maps to "Appliance". A new array is built on each access.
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
                    EEventCode.FileSharesSMBUserChangeFailed,
                };
            }
		}
		
		public void Initialize(ILogEventsService logService
            , IRemoteEventsProvider remoteEventsProvider
            , GetLocalAppliance getLocalApplianceFunc)
        {
			// Once a logger has been obtained, later calls change nothing, even with different
			// services or delegate.
			if (_eventLogger != null)
				return;

			_eventLogger = logService.GetLogger(EventSourceInfo);
            _getLocalAppliance = getLocalApplianceFunc;
            _remoteEventsProvider = remoteEventsProvider;
        }

        /// <summary>
        /// SourceType is worked out before the null check on the logger, so an unclassified code
        /// throws NotSupportedException even when logging is not initialised.
        /// </summary>
        public void WriteEntry(EEventCode eventCode, ICommandMetadata metadata, ELogEventSeverity severity = ELogEventSeverity.Information, params object[] args)
        {
            var options = new NamedParameters
            {
                new NamedParameter("SourceType", GetSourceType(eventCode))
            };

            _eventLogger?.WriteEntry((UInt64)eventCode, severity, metadata, options, null, args);
        }

        /// <summary>
        /// The caller's source type is stored as given, and the code is never classified, so this
        /// overload cannot throw NotSupportedException.
        /// </summary>
        public void WriteEntry(string sourceType, EEventCode eventCode, ICommandMetadata metadata,
            ELogEventSeverity severity = ELogEventSeverity.Information, params object[] args)
        {
            var options = new NamedParameters
            {
                new NamedParameter("SourceType", sourceType)
            };

            _eventLogger?.WriteEntry((UInt64)eventCode, severity, metadata, options, null, args);
        }

        /// <summary>
        /// Checks run in order: network adapter first, then the appliance list, then the storage
        /// codes. Every current member falls into one of them, so only a new or out-of-range value
        /// reaches the throw.
        /// </summary>
        private string GetSourceType(EEventCode eventCode)
        {
            if (eventCode == EEventCode.ChangeNetworkAdapter)
                return "Network";
            if (IsApplianceEvent(eventCode))
                return "Appliance";
            if (eventCode == EEventCode.CreatePool
                || eventCode == EEventCode.CreateVirtualVolume
                || eventCode == EEventCode.DeletePool
                || eventCode == EEventCode.DeleteVirtualVolume
                || eventCode == EEventCode.EditPool
                || eventCode == EEventCode.UserHasGotExclusiveAccessToVolume
                || eventCode == EEventCode.CreateStorageVolume
                || eventCode == EEventCode.ChangeAccessRight)
                return "Storage";

            throw new NotSupportedException($"Type {Enum.GetName(typeof(EEventCode), eventCode)} not supported.");
        }

        private bool IsApplianceEvent(EEventCode eventCode)
        {
            return ApplianceEvents.Contains(eventCode);
        }

        /// <summary>
        /// A missing logger or a null result gives an empty sequence; each stored event is turned
        /// into its DTO.
        /// </summary>
        public IEnumerable<DtoEvent> GetEvents()
        {
            return _eventLogger?.GetEvents()?.Select(ev => ev.GetDto())
                   ?? Enumerable.Empty<DtoEvent>();
        }

        public IEnumerable<DtoEvent> GetEventsFilteredByTime(DateTime fromTime, DateTime toTime)
        {
            return _eventLogger?.GetEvents(fromTime, toTime)?.Select(ev => ev.GetDto())
                   ?? Enumerable.Empty<DtoEvent>();
        }

        /// <summary>
        /// For example, a null or empty nodeId merges all nodes, the local appliance's id reads the
        /// local log, and any other id is answered by the remote provider.
        /// </summary>
        public Task<DtoCollectionPage<DtoEvent>> GetEvents(DtoPaginationParams pagination, string nodeId, ICommandContext context)
        {
            if (string.IsNullOrEmpty(nodeId))
                return GetEventsFromAllNodes(pagination, context);
            if(nodeId.Equals(_localStorageAppliance.Id))
                return Task.FromResult(GetLocalEvents(pagination));

            return _remoteEventsProvider.GetRemoteEvents(pagination, nodeId, context);
        }

        private async Task<DtoCollectionPage<DtoEvent>> GetEventsFromAllNodes(DtoPaginationParams pagination, ICommandContext context)
        {
            // Each source gives its events up to the end of the page asked for, so the page is cut
            // from the merge.
            var sourcesPagination = new DtoPaginationParams
            {
                PageNumber = 1,
                PageSize = pagination.PageSize * Math.Max(pagination.PageNumber ?? 1, 1),
                Order = pagination.Order
            };
            // Example: page 3 of size 10 asks each source for page 1 of size 30. A PageNumber that
            // is null or below 1 counts as 1.
            var remoteNodesEvents = await _remoteEventsProvider.GetEventsFromRemoteNodes(sourcesPagination, context);
            var localEvents = GetLocalEvents(sourcesPagination);
            
            // Union drops events that compare equal, so an event returned by more than one source
            // appears once.
            var allEvents = localEvents.Union(remoteNodesEvents)
                .ToList();

            var page = PaginateEvents(allEvents, pagination);
            // The total adds each source's own count, so it does not shrink when Union removes
            // duplicates.
            var totalRowCount = remoteNodesEvents.TotalRowCount + localEvents.TotalRowCount;

            // A missing page size or number is reported as 0.
            return new DtoCollectionPage<DtoEvent>(page, pagination.PageSize ?? 0, pagination.PageNumber ?? 0, totalRowCount);
        }

        private DtoCollectionPage<DtoEvent> GetLocalEvents(DtoPaginationParams pagination)
        {
            _logger.Debug($"Get local events. Pagination: {pagination.ToJsonNew()}");

            // A missing order takes the enum's default value, which is then compared with Asc.
            // Missing page values are passed as 0. Without a logger the result is an empty page.
            var events = _eventLogger?
                             .GetEvents(pagination.Order.GetValueOrDefault() == DtoOrderType.Asc, pagination.PageSize ?? 0,
                                 pagination.PageNumber ?? 0)
                         ?? new DtoCollectionPage<DtoEvent>();

            return AddLocalInitiatorData(events);
        }

        /// <summary>
        /// Changes the events in place and returns the same page, tagging each one with this node's
        /// name and id so merged results show where they came from.
        /// </summary>
        private DtoCollectionPage<DtoEvent> AddLocalInitiatorData(DtoCollectionPage<DtoEvent> events)
        {
            var nodeName = _localStorageAppliance.HostName;
            var nodeId = _localStorageAppliance.Id;

            foreach (var ev in events)
            {
                ev.Parameters.Add(new DtoEventParameter("node_name", nodeName));
                ev.Parameters.Add(new DtoEventParameter("node_id", nodeId));
            }

            return events;
        }

        /// <summary>
        /// Cuts the requested page out of the merged list. Events are sorted by DateUtc only for
        /// Asc or Desc; otherwise the merge order stays, local events first.
        /// </summary>
        private IEnumerable<DtoEvent> PaginateEvents(List<DtoEvent> events, DtoPaginationParams pagination)
        {
            var query = events.AsEnumerable();

            switch (pagination.Order)
            {
                case DtoOrderType.Asc:
                    query = query.OrderBy(p => p.DateUtc);
                    break;
                case DtoOrderType.Desc:
                    query = query.OrderByDescending(p => p.DateUtc);
                    break;
            }

            // Page 3 of size 10 gives (3-1)*10 = 20, so 20 events are skipped and the next 10 are
            // taken from the merged list of up to 60. A null number or size makes this null, so
            // nothing is skipped.
            var skipCount = (pagination.PageNumber - 1) * pagination.PageSize;
            if (skipCount > 0)
            {
                query = query.Skip<DtoEvent>((int)skipCount);
            }

            // A null or zero page size means no Take, so every remaining event is returned.
            if (pagination.PageSize > 0)
            {
                query = query.Take<DtoEvent>((int)pagination.PageSize);
            }

            return query;
        }
    }
}
