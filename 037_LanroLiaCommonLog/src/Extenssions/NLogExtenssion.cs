/*
 * Extension methods on NLog's ILogger for two styles of logging: the *Context methods build an
 * ILogMessageContext for a level, optional exception and message and log it at once, and the
 * Method Started/Finished methods write the calling member's name followed by " started" or "
 * finished". WithContext is the shared entry point; it hands out a LogMessageContext only when the
 * logger is present and the level is enabled, otherwise the shared null context whose Log does
 * nothing.
 */
using Newtonsoft.Json;
using NLog;
using LanroLia.Common.Log.Context;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace LanroLia.Common.Log.Extenssions;

[DebuggerStepThrough]
public static class NLogExtenssion
{
    /// <summary>
    /// The leading space separates the suffix from the method name.
    /// </summary>
    private const string StartedMessage = " started";
    private const string FinishedMessage = " finished";

    public static void InfoContext(this ILogger logger, string message)
    {
        logger.WithContext(LogLevel.Info, null, message)?.Log();
    }

    public static void DebugContext(this ILogger logger, string message)
    {
        logger.WithContext(LogLevel.Debug, null, message)?.Log();
    }

    public static void DebugContext(this ILogger logger, Exception ex, string message)
    {
        logger.WithContext(LogLevel.Debug, ex, message)?.Log();
    }

    public static void WarnContext(this ILogger logger, string message)
    {
        logger.WithContext(LogLevel.Warn, null, message)?.Log();
    }

    /// <summary>
    /// No message is passed, so only the exception reaches the context.
    /// </summary>
    public static void ErrorContext(this ILogger logger, Exception ex)
    {
        logger.WithContext(LogLevel.Error, ex)?.Log();
    }

    public static void ErrorContext(this ILogger logger, Exception ex, string message)
    {
        logger.WithContext(LogLevel.Error, ex, message)?.Log();
    }

    public static void ErrorContext(this ILogger logger, string message)
    {
        logger.WithContext(LogLevel.Error, null, message)?.Log();
    }

    /// <summary>
    /// CallerMemberName fills methodName at compile time, so calling logger.TraceMethodStarted()
    /// inside a method named Save logs "Save started" at Trace level.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void TraceMethodStarted(this ILogger logger, [CallerMemberName] string methodName = null)
    {
        logger.Log(LogLevel.Trace, methodName + StartedMessage);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void DebugMethodStarted(this ILogger logger, [CallerMemberName] string methodName = null)
    {
        logger.Log(LogLevel.Debug, methodName + StartedMessage);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void InfoMethodStarted(this ILogger logger, [CallerMemberName] string methodName = null)
    {
        logger.Log(LogLevel.Info, methodName + StartedMessage);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void TraceMethodFinished(this ILogger logger, [CallerMemberName] string methodName = null)
    {
        logger.Log(LogLevel.Trace, methodName + FinishedMessage);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void DebugMethodFinished(this ILogger logger, [CallerMemberName] string methodName = null)
    {
        logger.Log(LogLevel.Debug, methodName + FinishedMessage);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void InfoMethodFinished(this ILogger logger, [CallerMemberName] string methodName = null)
    {
        logger.Log(LogLevel.Info, methodName + FinishedMessage);
    }

    public static ILogMessageContext WithContext(this ILogger logger, LogLevel level = null, Exception exc = null, string message = null)
    {
        // ?? binds tighter than the conditional, so a null logger counts as disabled and yields
        // the null context instead of throwing.
        return logger?.IsEnabled(level) ?? false ? new LogMessageContext(logger, level, exc, message) : NullLogMessageContext.Default;
    }
}
