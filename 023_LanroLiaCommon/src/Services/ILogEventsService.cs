using LanroLia.Common.Configuration;
using LanroLia.Common.EventLog;
using LanroLia.Common.Storage;

namespace LanroLia.Common.Services;

/// <summary>
/// The platform's event log: hands each event source its logger.
/// </summary>
public interface ILogEventsService : IPlatformService
{
    EventLogger GetLogger(EventSourceIdentity sourceIdentity);
}

/// <summary>
/// The event log over the platform's persist storage.
/// </summary>
public class LogEventsService : ILogEventsService
{
    private readonly EventsStore _eventsStore;

    public LogEventsService(IPersistStorage persistStorage)
    {
        _eventsStore = new EventsStore(persistStorage);
    }

    public EventLogger GetLogger(EventSourceIdentity sourceIdentity)
    {
        return new EventLogger(sourceIdentity, _eventsStore);
    }
}
