/*
 * Serves the versioned events API: reading logged events and alerts, and creating new events.
 * Reads go to the log event service provider and creation goes to the event creator service
 * provider, both injected through the constructor. The paged and alerts reads require
 * authorization, while event creation carries the custom localhost attribute instead. Alerts and
 * main-info results are wrapped in collection containers tagged with a resource id from
 * ResourceDescriptionProvider, but paged events are returned exactly as the service gives them.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Services;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;
using NLog;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Linq;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    /// <summary>
    /// The version segment comes from the route template, so the paged read is reached at a path
    /// such as api/v1.0/events/pages.
    /// </summary>
    [Route("api/v{version:apiVersion}/events")]
    [ApiController]
    [ApiVersion("1.0")]
    [Produces("application/json")]
    public class EventsLogController : Controller
    {
        private ILogEventServiceProvider _logEventServiceProvider;
        private IEventCreatorServiceProvider _eventCreatorServiceProvider;
        private ILogger _logger = LogManager.GetCurrentClassLogger();

        public EventsLogController(ILogEventServiceProvider logEventServiceProvider
            , IEventCreatorServiceProvider eventCreatorServiceProvider)
        {
            _logEventServiceProvider = logEventServiceProvider;
            _eventCreatorServiceProvider = eventCreatorServiceProvider;
        }

        /// <summary>
        /// Gets paginated events.
        /// </summary>
        /// <param name="pagination"></param>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        /// <response code="200">Return paginated Event collection</response>
        /// <response code="400">Bad parameter.</response>
        /// <response code="401">Not Authorized</response>
        /// <response code="404">Not Found: no such endpoint</response>
        [Route("pages")]
        [Authorize]
        [SwaggerResponse(401, "Not Found: no such endpoint", Type = typeof(string))]
        [ProducesResponseType(200, Type = typeof(CollectionPageContainer<EventModel>))]
        [ProducesResponseType(400, Type = typeof(string))]
        [HttpGet]
        public IActionResult GetPagedEvents([FromQuery] PaginationParams pagination, string nodeId)
        {
            // Both PageNumber and PageSize must be at least 1, and PageSize can be at most 1000.
            // For example, PageSize 1001 or PageNumber 0 returns 400 without calling the service.
            if (pagination.PageNumber <= 0 || pagination.PageSize <= 0 || pagination.PageSize > 1000)
            {
                return BadRequest();
            }

            // nodeId is passed through unchecked and is null when the query string omits it.
            var eventsItems = _logEventServiceProvider.GetEvents(pagination, nodeId);

            // The service result is returned as is, so its page shape is whatever GetEvents
            // builds.
            return Ok(eventsItems);
        }

        /// <summary>
        /// Gets Alerts
        /// </summary>
        /// <response code="200">Returns Alert collection</response>
        /// <response code="401">Not Authorized</response>
        /// <response code="404">Not Found: no such endpoint</response>
        [Route("alerts")]
        [Authorize]
        [SwaggerResponse(404, "Not Found: no such endpoint", Type = typeof(string))]
        [ProducesResponseType(200, Type = typeof(CollectionContainer<AlertModel>))]
        [ProducesResponseType(401, Type = typeof(string))]
        [HttpGet]
        public IActionResult GetAlerts([FromQuery] string nodeId = null)
        {
            // ToList materializes the alerts before they go into the container.
            var alertsCollection = _logEventServiceProvider.GetAlerts(nodeId)
                .ToList();

            var container =
                new CollectionContainer<AlertModel>(alertsCollection,
                    ResourceDescriptionProvider.GetResourceId<AlertModel>());

            return Ok(container);
        }


        /// <summary>
        /// Creates Event
        /// </summary>
        /// <param name="eventCreateParams"></param>
        /// <response code="200">Object with status</response>
        /// <response code="400">Bad Request</response>
        /// <response code="401">Not Authorized</response>
        [LocalhostWithoutAuthorize]
        [Route("add")]
        [HttpPost]
        [ProducesResponseType(400, Type = typeof(string))]
        [ProducesResponseType(401, Type = typeof(string))]
        public IActionResult AddEvent([FromBody] EventCreateParams eventCreateParams)
        {
            // The model state reflects binding and validation of the request body for
            // EventCreateParams.
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }

            // The result is false both when the creator provider is null and when CreateEvent
            // reports failure.
            var successfullyCreated = _eventCreatorServiceProvider?.CreateEvent(eventCreateParams) ?? false;

            // A failed creation still answers HTTP 200, so callers must read the status object in
            // the body to tell success from failure.
            return Ok(successfullyCreated ? OperationResult.SuccessStatus() : OperationResult.FailedStatus());
        }

        /// <summary>
        /// This endpoint is hidden from the API explorer and Swagger output but is still routed
        /// normally.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("events_main_info")]
        [Authorize]
        [SwaggerResponse(401, "Not Found: no such endpoint", Type = typeof(string))]
        [ProducesResponseType(200, Type = typeof(CollectionContainer<EventLogsMainInfo>))]
        [ProducesResponseType(401, Type = typeof(string))]
        [HttpGet]
        public IActionResult GetEventsMainInfo(string sortAscDesc, string sortFieldName, DateTime fromTime, DateTime toTime)
        {
            // Only the exact lowercase "desc" yields false. Null, empty, "DESC", "asc" or any
            // other text yields true.
            var sortAscDescBool = string.IsNullOrEmpty(sortAscDesc) ? true : sortAscDesc.Equals("desc") ? false : true;
            // Events are fetched for the fromTime to toTime window and then ordered by the named
            // field through the helper. When a time is missing from the query, it binds to the
            // default DateTime.
            var eventCollection = CollectionHelper.GetCollectionOrderBy(sortFieldName, sortAscDescBool,
                _logEventServiceProvider.GetEvents(fromTime, toTime).ToList());

            // If the helper returns null, the projection is null too, and that null is what the
            // container receives.
            var result = eventCollection?.Select(p => new EventLogsMainInfo(p));

            var container =
                new CollectionContainer<EventLogsMainInfo>(result,
                    ResourceDescriptionProvider.GetResourceId<EventLogsMainInfo>());

            return Ok(container);
        }
    }
}
