/*
 * Adds logging helpers on NLog's ILogger and on LogMessageContext. WithContext wraps a logger in a
 * context. The context's Error, Info, Debug and Warn extensions pass its logger, a level, the
 * message and the context to LogMessage. LogMessage checks the level first, then gives NLog a
 * deferred builder that writes the message, the bound pairs, and an error suffix.
 * NLogFileTargetHelper, in the second namespace block, caches FileTarget properties by name
 * through reflection, so rotation options given as strings can be converted and set on a file
 * target.
 */
using System;
using System.Text;
using NLog;
using NLog.Targets;
using LanroLia.Common.Log.Context;
using LanroLia.Common.Log.Configuration.Settings;

namespace LanroLia.Common.Log.Extensions
{
    public static class NLogExtensions
    {
        public static void Error(this LogMessageContext context, string message)
        {
            // A null context yields a null logger, and LogMessage then writes nothing.
            LogMessage(context?.Logger, NLog.LogLevel.Error, message, context);
        }

        public static void Error(this LogMessageContext context, Exception error, string message)
        {
            LogMessage(context?.Logger, NLog.LogLevel.Error, message, context, error);
        }

        public static void Info(this LogMessageContext context, string message)
        {
            LogMessage(context?.Logger, NLog.LogLevel.Info, message, context);
        }

        /// <summary>
        /// Since errorReason is a string, this uses the string overload of LogMessage, and a
        /// non-empty reason is appended as "Error ('reason')".
        /// </summary>
        public static void Debug(this LogMessageContext context, string message, string errorReason = null)
        {
            LogMessage(context?.Logger, NLog.LogLevel.Debug, message, context, errorReason);
        }

        public static void Warn(this LogMessageContext context, string message)
        {
            LogMessage(context?.Logger, NLog.LogLevel.Warn, message, context);
        }

        public static LogMessageContext WithContext(this ILogger logger)
        {
            return new LogMessageContext(logger);
        }

        public static void Error(this ILogger logger, Exception ex, string message)
        {
            LogMessage(logger, NLog.LogLevel.Error, message, null);
        }

        /// <summary>
        /// Logs only the exception's message at Error and returns the logger so further calls, such
        /// as StackTrace, can chain.
        /// </summary>
        public static ILogger ErrorException(this ILogger logger, Exception ex)
        {
            if (ex != null)
            {
                logger.Log(NLog.LogLevel.Error, ex.Message);
            }

            return logger;
        }

        /// <summary>
        /// The IsDebugEnabled check skips building the stack trace text when Debug is off.
        /// </summary>
        public static void StackTrace(this ILogger logger, Exception ex)
        {
            if (logger.IsDebugEnabled && ex != null)
            {
                logger.Debug("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// The lambda overload defers building the text, and together with the IsEnabled check
        /// nothing is concatenated for a disabled level. For example, message "Save failed", a
        /// context with id bound to 7 and an exception message "timeout" give "Save failed
        /// [id:'7']. Error ('timeout')".
        /// </summary>
        private static void LogMessage(ILogger logger, NLog.LogLevel level, string message, LogMessageContext context, Exception ex = null)
        {
            if (logger == null) return;

            if (logger.IsEnabled(level))
            {
                logger.Log(level, () =>
                    WriteError(WriteContext(WriteMessage(message), context), ex).ToString());

            }
        }

        /// <summary>
        /// Same steps as the overload above, but takes a plain reason string instead of an
        /// exception.
        /// </summary>
        private static void LogMessage(ILogger logger, NLog.LogLevel level, string message, LogMessageContext context, string errorReason)
        {
            if (logger == null) return;

            if (logger.IsEnabled(level))
            {
                logger.Log(level, () =>
                    WriteError(WriteContext(WriteMessage(message), context), errorReason).ToString());
            }
        }

        /// <summary>
        /// A null message gives an empty builder, so the output may start with the context's
        /// leading space.
        /// </summary>
        private static StringBuilder WriteMessage(string message)
        {
            return new StringBuilder(message);
        }

        private static StringBuilder WriteContext(StringBuilder target, LogMessageContext context)
        {
            if (context != null)
            {
                context.WriteTo(target);
            }

            return target;
        }

        /// <summary>
        /// The ". " separator is added only when text already precedes it, so an empty message with
        /// no context yields just "Error ('reason')".
        /// </summary>
        private static StringBuilder WriteError(StringBuilder target, string errorReason)
        {
            if (!string.IsNullOrEmpty(errorReason))
            {
                if (target.Length > 0) target.Append(". ");
                target.Append($"Error ('{errorReason}')");
            }

            return target;
        }

        private static StringBuilder WriteError(StringBuilder target, Exception ex)
        {
            if (ex != null)
            {
                if (target.Length > 0) target.Append(". ");
                target.Append($"Error ('{ex.Message}')");
            }

            return target;
        }
    }
}

namespace LanroLia.Common.Log.Extensions
{
    internal sealed class NLogFileTargetHelper
    {
        public NLogFileTargetHelper()
        {
            // Keys ignore case, so an option spelled "archiveevery" finds the ArchiveEvery
            // property.
            _properties = new System.Collections.Generic.Dictionary<string, System.Reflection.PropertyInfo>(StringComparer.InvariantCultureIgnoreCase);

            var logger = NLog.LogManager.GetCurrentClassLogger();
            try
            {
                var type = typeof(FileTarget);
                foreach (var attribute in NLogFileTargetAttributes.AllAttributes)
                {
                    // Looks up each listed name as a public instance property of FileTarget,
                    // ignoring case. A name with no such property is logged as a warning and
                    // skipped, and setup continues.
                    var prop = type.GetProperty(attribute, (System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.SetProperty));
                    if (prop != null)
                    {
                        _properties.Add(attribute, prop);
                    }
                    else
                    {
                        logger.Warn("Property for option '" + attribute + "' not found.");
                    }
                }
            }
            catch (Exception ex)
            {
                // A reflection failure is logged instead of thrown, so the cache keeps only the
                // entries added before it; options missing from it then throw in SetOption.
                logger.Error(ex, "Log rotate initialization failed.");
            }
        }

        /// <summary>
        /// An option name that is not cached throws ArgumentException. A value that cannot be
        /// converted throws InvalidOperationException from ConvertValueToType, and otherwise the
        /// converted value is assigned to the given target.
        /// </summary>
        public void SetOption(FileTarget fileTarget, string option, string value)
        {
            if (_properties.TryGetValue(option, out var propertyInfo))
            {
                var convertedValue = ConvertValueToType(value, propertyInfo.PropertyType);
                propertyInfo.SetValue(fileTarget, convertedValue);
            }
            else
            {
                throw new ArgumentException("Unknown log rotate option '" + option + "'.");
            }
        }

        /// <summary>
        /// Converts only to the listed types. For example, "true" gives true for a bool, an enum
        /// name is parsed ignoring case, and a null value gives false or 0 for bool and integers.
        /// Any other type, and any parse failure, surfaces as an InvalidOperationException that
        /// wraps the cause.
        /// </summary>
        private static object ConvertValueToType(string value, Type type)
        {
            try
            {

                switch (type)
                {
                    case Type _ when type == typeof(string):
                        return value;
                    case Type _ when type == typeof(bool):
                        return Convert.ToBoolean(value);
                    case Type _ when type == typeof(int):
                        return Convert.ToInt32(value);
                    case Type _ when type == typeof(long):
                        return Convert.ToInt64(value);
                    case Type _ when type.IsEnum:
                        return Enum.Parse(type, value, true);
                    // Encoding.GetEncoding expects an encoding name such as "utf-8".
                    case Type _ when type == typeof(Encoding):
                        return Encoding.GetEncoding(value);
                    case Type _ when type == typeof(NLog.Targets.LineEndingMode):
                        return LineEndingMode.FromString(value);
                    case Type _ when type == typeof(NLog.Layouts.Layout):
                        return NLog.Layouts.Layout.FromString(value);
                    default:
                        throw new ArgumentException("Unknown type.", nameof(type));
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Cannot parse option value.", ex);
            }
        }

        /// <summary>
        /// Filled once in the constructor and only read afterwards.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.Reflection.PropertyInfo> _properties;
    }
}
