/*
 * Reads and writes DtoEvent records through a persistent storage and converts them to and from
 * EventInfo. Every read calls LoadObjects on the shared storage again and then filters, sorts or
 * pages the result. The class keeps no state besides the storage and the logger. Every method
 * except the paged GetEvents logs its failures and rethrows them unchanged.
 */
using System.Diagnostics;
using NLog;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Log;
using LanroLia.Common.Storage;

namespace LanroLia.Common.EventLog;

/// <summary>
/// Хранилище событий.
/// </summary>
public class EventsStore : IEventReader, IEventWriter
{
    /// <summary>
    /// Shared by all reads and writes; nothing loaded from it is cached between calls.
    /// </summary>
    private readonly IPersistStorage _persistStorage;
    private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

    /// <inheritdoc/>
    public EventsStore(IPersistStorage storage)
    {
        _persistStorage = storage;
    }

    /// <inheritdoc/>
    public DtoCollectionPage<DtoEvent> GetEvents(bool sortByAsc, int pageSize, int pageNumber)
    {
        // Получение общего количества записей в базе.
        var totalItemsInDb = _persistStorage.LoadObjects<DtoEvent>().Count;

        // Получение записей событий с их обьектами ([DtoEventSourceIdentity]) для типа DtoEvent.
        var results = _persistStorage.LoadObjects<DtoEvent>(
            null,
            sortByAsc ? x => x.DateUtc : null,
            sortByAsc ? null : x => x.DateUtc,
            pageSize,
            (pageNumber - 1) * pageSize);

        // The total is counted by a separate, unpaged load. For example, pageNumber 3 with
        // pageSize 10 skips 20 records and returns at most 10.
        return new DtoCollectionPage<DtoEvent>(results, pageSize, pageNumber, totalItemsInDb);
    }

    public IEnumerable<EventInfo> GetEvents()
    {
        try
        {
            // Select is deferred, so the EventInfo objects are built as the caller enumerates,
            // after this method has returned.
            return _persistStorage
                    .LoadObjects<DtoEvent>()
                    .Select(ev => new EventInfo(ev));
        }
        catch (Exception exc)
        {
            _logger.Error($"Can't get {typeof(IEnumerable<EventInfo>)}. Error: {exc.Message}");
            throw;
        }
    }

    public EventInfo? GetEventByParametersValue(string searchValue)
    {
        try
        {
            // Takes the first event that has any parameter whose Value equals searchValue; a null
            // Parameters list or a null Value counts as no match.
            var dtoEvent = _persistStorage
                    .LoadObjects<DtoEvent>()
                    .FirstOrDefault(x => x.Parameters?.Any(z => z.Value?.Equals(searchValue) ?? false) ?? false);
            if (dtoEvent is null)
                return null;
            return new EventInfo(dtoEvent);
        }
        catch (Exception exc)
        {
            _logger.Error($"Can't get {typeof(IEnumerable<EventInfo>)}. Error: {exc.Message}");
            throw;
        }
    }

    public IEnumerable<EventInfo>? GetEvents(DateTime fromTime, DateTime toTime)
    {
        try
        {
            // Both bounds are inclusive, and the null-conditional operator makes the result null
            // if LoadObjects returns null.
            return _persistStorage
                .LoadObjects<DtoEvent>()?
                .Where(p => p.DateUtc >= fromTime && p.DateUtc <= toTime)
                .Select(ev => new EventInfo(ev));
        }
        catch (Exception exc)
        {
            _logger.Error($"Can't get {typeof(IEnumerable<EventInfo>)}. Error: {exc.Message}");
            throw;
        }
    }

    public EventInfo? GetEvent(string eventId)
    {
        try
        {
            // If no event has this Uid, FirstOrDefault yields null and that null is passed to the
            // EventInfo constructor.
            return new EventInfo(_persistStorage
                    .LoadObjects<DtoEvent>().Where(ev => ev.Uid.Equals(eventId))?
                    .FirstOrDefault());
        }
        catch (Exception exc)
        {
            _logger.Error($"Can't get {typeof(EventInfo)} [eventId: {eventId}]. Error: {exc.Message}");
            throw;
        }
    }

    /// <summary>
    /// Записывает событие.
    /// </summary>
    public void WriteEvent(EventInfo logEvent)
    {
        try
        {
            // A null event is ignored: nothing is logged or saved.
            if (logEvent is null)
            {
                return;
            }
            _logger.Debug($"Add to storage LogEvent " +
                             $"[id: {logEvent?.RecordId ?? "Undefined"}, " +
                             $"Event code: {logEvent?.Code}]");

            var dtoEvent = logEvent.GetDto();
            // т.к у LogEvents нет идентификатора, то его берем из Identity.
            var sourceIdentity = _persistStorage.LoadObjects<DtoEventSourceIdentity>()?.FirstOrDefault(p => p.Uid.Equals(dtoEvent?.SourceIdentity?.Uid));
            // When the storage already holds an identity with the same Uid, the event is given
            // that stored instance in place of the one from the DTO.
            if (sourceIdentity is not null)
                dtoEvent.SourceIdentity = sourceIdentity;
            _persistStorage?.SaveObject(dtoEvent);
        }
        catch (Exception exc)
        {
            _logger.Error($"Failed to save LogEvent " +
                             $"[id: {logEvent?.RecordId ?? "Undefined"}, " +
                             $"Event code: {logEvent?.Code}]. Error: {exc.Message}");
            // Rethrowing after logging lets the caller still see the failed save.
            throw;
        }
    }
}
