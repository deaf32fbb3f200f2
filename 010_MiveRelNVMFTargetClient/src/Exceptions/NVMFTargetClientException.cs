/*
 * Exception the client throws for its failures; its message is usually the JSON of a failed
 * ScriptOutput.
 */
using System;

namespace Spdk.Client.Exceptions;

public class SpdkClientException : Exception
{
    /// <summary>
    /// Takes e's message and e's own inner exception rather than wrapping e itself.
    /// </summary>
    public SpdkClientException(Exception e) : base(e.Message, e.InnerException)
    {
    }

    public SpdkClientException(string message) : base(message)
    {
    }

    public SpdkClientException(string message, Exception innerExeption) : base(message, innerExeption)
    {
    }
}
