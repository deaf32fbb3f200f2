/*
 * Logs at Debug level how many thread-pool threads are busy, as maximum minus available (32767
 * maximum and 32760 available worker threads logs 7), along with the process's total thread count.
 */
using System.Diagnostics;
using NLog;

namespace LanroLia.Utils.Extenssions;

public static class SystemInfoLoggerExtenssions
{
    public static void DebugThreadNumberInfo(this ILogger logger)
    {
        //Number of busy working threads
        ThreadPool.GetMaxThreads(out var maxW, out var maxA);
        ThreadPool.GetAvailableThreads(out var avaW, out var avaA);
        logger.Debug($"Worker threads: {maxW - avaW}, I/O threads: {maxA - avaA}, " +
                 $"total threads : {Process.GetCurrentProcess().Threads.Count}");
    }
}
