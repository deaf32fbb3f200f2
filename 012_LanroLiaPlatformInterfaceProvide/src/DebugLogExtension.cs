using System.Diagnostics;
using NLog;
using Newtonsoft.Json;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement
{
    /// <summary>
    /// Allows to use conditional debug log methods.
    /// </summary>
    public static class DebugLogExtension
    {
        /// <summary>
        /// Logs given object as JSON in debug builds only.
        /// </summary>
        [Conditional("DEBUG")]
        public static void ConditionalTraceJson(this ILogger logger, string msg, object toJson)
        {
#if DEBUG
            var message = $"json\t{msg}\t{JsonConvert.SerializeObject(toJson)}";
            logger.Debug(message);
#endif
        }
    }
}
