namespace LanroLia.Common.Log.Context;

/// <summary>
/// Collects bound values for one log event. Log writes it at the level chosen when the context was
/// made.
/// </summary>
public interface ILogMessageContext
{
    bool IsEnabled { get; }

    /// <summary>
    /// Логирует сформированное сообщение с выбранным ранее уровнем приоритета.
    /// </summary>
    void Log();
}
