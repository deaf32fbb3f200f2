using System;

namespace LanroLia.PlatformPlugins.VSAManagement.BaseEntities.Exceptions
{
    /// <summary>
    /// An operation of the plugin that failed; the message is the one shown to the caller.
    /// </summary>
    public class OperationException : Exception
    {
        public OperationException(string message) : base(message)
        {
        }

        public OperationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
