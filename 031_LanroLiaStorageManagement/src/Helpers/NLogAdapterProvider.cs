/*
 * Supplies Microsoft.Extensions.Logging with loggers by wrapping each requested category name in a
 * new NLogAdapter; disposing releases nothing.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace LanroLia.Storage.Management.Helpers
{
    internal class NLogAdapterProvider : ILoggerProvider
    {
        public ILogger CreateLogger(string categoryName)
        {
            return new NLogAdapter(categoryName);
        }

        public void Dispose()
        { 
        }
    }
}
