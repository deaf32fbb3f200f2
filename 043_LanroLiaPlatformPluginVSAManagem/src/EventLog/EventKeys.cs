using LanroLia.Storage.Management.EventsBus;

namespace LanroLia.Platform.Plugin.VSAManagement.EventLog;

/// <summary>
/// Event-bus keys for this plugin. The values must match the keys used by the publishers.
/// </summary>
internal abstract class EventKeys : CommonEventKeys
{
    /// <summary>
    /// Испускается при сохранении новой записи в журнала событий в системном сервисе.
    /// </summary>
    public const string EventLogAddedEventKey = "nonawaitable.eventLog.added";
    /// <summary>
    /// Испускается при добавлении информации о новой задачи.
    /// </summary>
    public const string TaskAddedEventKey = "nonawaitable.task.added";
    /// <summary>
    /// Испускается при изменении информации о задаче в системном сервисе.
    /// </summary>
    public const string TaskChangedEventKey = "nonawaitable.task.changed";
}
