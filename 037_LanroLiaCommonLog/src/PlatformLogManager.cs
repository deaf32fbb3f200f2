/*
 * Gives out NLog loggers by name. A null or empty name falls back to the shared default name, so
 * every unnamed caller logs through one logger. The null logger discards everything.
 */
using NLog;

namespace LanroLia.Common.Log
{
    /// <summary>
    /// Hands out the platform's NLog loggers.
    /// </summary>
    public static class PlatformLogManager
    {
        public const string DefaultLoggerName = "LanroLia";

        public static Logger GetDefaultLogger()
        {
            return LogManager.GetLogger(DefaultLoggerName);
        }

        public static Logger GetDefaultLogger(string name)
        {
            return LogManager.GetLogger(string.IsNullOrEmpty(name) ? DefaultLoggerName : name);
        }

        public static Logger CreateNullLogger()
        {
            return LogManager.CreateNullLogger();
        }
    }
}
