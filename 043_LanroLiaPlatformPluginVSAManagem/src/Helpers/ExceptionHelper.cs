/*
 * Flattens an exception and its nested causes into one depth-first sequence, then joins their
 * trimmed, non-blank messages into a newline-separated string, so outer messages come before inner
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.Plugin.VSAManagement.Helpers
{
    internal static class ExceptionHelper
    {
        public static string ToFormattedString(this Exception exception)
        {
            IEnumerable<string> messages = exception.GetAllExceptions()
                .Where(e => !string.IsNullOrWhiteSpace(e.Message))
                .Select(e => e.Message.Trim());

            return string.Join(Environment.NewLine, messages);
        }
        public static IEnumerable<Exception> GetAllExceptions(this Exception exception)
        {
            // An AggregateException itself is never yielded, only its inner exceptions, each
            // expanded recursively in order.
            var aggex = exception as AggregateException;
            if (aggex != null)
            {
                foreach (var ex in aggex.InnerExceptions.SelectMany(e => e.GetAllExceptions()))
                {
                    yield return ex;
                }
            }
            else
            {
                // A non-aggregate exception comes before its InnerException chain, which may
                // itself contain aggregates.
                yield return exception;

                if (exception.InnerException != null)
                {
                    foreach (var ex in exception.InnerException.GetAllExceptions())
                    {
                        yield return ex;
                    }
                }
            }
        }
    }
}
