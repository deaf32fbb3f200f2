/*
 * Extension methods that make SerializationInfo reads and writes non-throwing. TryAddValue reports
 * a failure as false and logs it when a logger is given. GetValueOrDefault returns a lazily built
 * default when the read fails.
 */
using NLog;
using System;
using System.Runtime.Serialization;

namespace LanroLia.Storage.Management.DataProviders
{
    public static class SerializationExtension
    {
        public static bool TryAddValue(this SerializationInfo serializationInfo, string name, object value, Type type, ILogger logger = null)
        {
            try
            {
                serializationInfo.AddValue(name, value, type);
                return true;
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    logger.Error("Serialization error: " + ex.Message);
                    logger.Debug("Stack Trace: " + ex.StackTrace);
                }
            }

            return false;
        }

        public static T GetValueOrDefault<T>(this SerializationInfo serializationInfo, string name, Lazy<T> defaultValue)
        {
            try
            {
                return (T)serializationInfo.GetValue(name, typeof(T));
            }
            catch (Exception)
            {
                // Any failure lands here, such as a missing name or a value that cannot be cast to
                // T; the Lazy default is built only on this path.
                return defaultValue.Value;
            }
        }
    }
}
