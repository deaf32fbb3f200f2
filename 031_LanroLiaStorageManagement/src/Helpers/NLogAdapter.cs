/*
 * Bridges Microsoft.Extensions.Logging to NLog. Each adapter wraps the NLog logger of one category
 * and maps the levels one to one. It passes the formatted message and its exception on, and sends
 * scopes to NLog's nested scope context.
 */
using Microsoft.Extensions.Logging;

namespace LanroLia.Storage.Management.Helpers
{
    /// <summary>
    /// Writes Microsoft.Extensions.Logging messages to the NLog logger of the category.
    /// </summary>
    internal class NLogAdapter : ILogger
    {
        private readonly NLog.Logger _logger;

        public NLogAdapter(string categoryName)
        {
            _logger = NLog.LogManager.GetLogger(categoryName);
        }

        public IDisposable BeginScope<TState>(TState state) where TState : notnull => NLog.ScopeContext.PushNestedState(state);

        /// <summary>
        /// None is turned away before mapping, because ToNLogLevel would turn it, like any level it
        /// does not list, into Fatal.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None && _logger.IsEnabled(ToNLogLevel(logLevel));

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (IsEnabled(logLevel))
            {
                // The event id is dropped; only the text built by formatter and the exception
                // reach NLog.
                _logger.Log(ToNLogLevel(logLevel), exception, formatter(state, exception));
            }
        }

        private static NLog.LogLevel ToNLogLevel(LogLevel logLevel) => logLevel switch
        {
            LogLevel.Trace => NLog.LogLevel.Trace,
            LogLevel.Debug => NLog.LogLevel.Debug,
            LogLevel.Information => NLog.LogLevel.Info,
            LogLevel.Warning => NLog.LogLevel.Warn,
            LogLevel.Error => NLog.LogLevel.Error,
            _ => NLog.LogLevel.Fatal
        };
    }
}
