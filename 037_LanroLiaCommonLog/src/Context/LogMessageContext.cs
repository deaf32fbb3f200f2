/*
 * Collects named values and appends them to a log message as [key:'value'] pairs. Create makes an
 * empty context. The internal constructors, used by the extension methods, bind a logger and can
 * also bind a level, exception and message. Bind calls chain on the same instance. WriteTo renders
 * the pairs into a StringBuilder and serves Log, ToString and the extensions. Log writes only when
 * a logger and a level are present and that level is enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NLog;

namespace LanroLia.Common.Log.Context
{
    public sealed class LogMessageContext : ILogMessageContext
    {
        private const string DefaultParamName = "name";

        private LogMessageContext()
        { }

        internal LogMessageContext(ILogger logger)
        {
            Logger = logger;
        }

        internal LogMessageContext(ILogger logger, LogLevel level, Exception exception, string message)
            : this(logger)
        {
            _level = level;
            _exception = exception;
            _message = message;
        }

        internal ILogger Logger = null;

        private readonly LogLevel _level;
        private readonly Exception _exception;
        private readonly string _message;

        /// <summary>
        /// A context made by Create or by the logger-only constructor has no level, so IsEnabled is
        /// false and Log does nothing.
        /// </summary>
        public bool IsEnabled => Logger != null && _level != null && Logger.IsEnabled(_level);

        /// <summary>
        /// Writes the message given at creation with the bound context at the level given at creation.
        /// </summary>
        public void Log()
        {
            if (IsEnabled)
            {
                Logger.Log(_level, _exception, WriteTo(new StringBuilder(_message)).ToString());
            }
        }

        private Dictionary<string, Object> _context = new Dictionary<string, object>();

        public static LogMessageContext Create()
        {
            return new LogMessageContext();
        }

        public LogMessageContext Bind(object paramValue)
        {
            return Bind(DefaultParamName, paramValue);
        }

        /// <summary>
        /// The first value bound to a name wins, and a later Bind with the same name is ignored;
        /// for example Bind("id", 1).Bind("id", 2) keeps 1.
        /// </summary>
        public LogMessageContext Bind(string paramName, object paramValue)
        {
            if (!_context.ContainsKey(paramName))
            {
                _context.Add(paramName, paramValue);
            }

            return this;
        }

        public override string ToString()
        {
            return (WriteTo(new StringBuilder())).ToString();
        }

        /// <summary>
        /// Returns the target unchanged when it is null or there are no pairs. Otherwise it adds
        /// one space, then each pair in the dictionary's enumeration order, so "Saved" with id
        /// bound to 5 becomes "Saved [id:'5']".
        /// </summary>
        internal StringBuilder WriteTo(StringBuilder target)
        {
            if (target == null) return target;

            if (_context.Count <= 0) return target;

            target.Append(' ');
            foreach (var pair in _context)
            {
                target.Append($"[{pair.Key}:'{pair.Value}']");
            }

            return target;
        }

        public LogMessageContext Bind<T>(T paramValue) where T : class
        {
            return this;
        }
    }

    /// <summary>
    /// Marker attribute for methods and classes that carries no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class LogMessageContextAttribute : System.Attribute
    {
        public LogMessageContextAttribute()
        { }
    }
}
