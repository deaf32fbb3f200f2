using System;

namespace MiveRel.NVMFTarget.Client.Exceptions;

public class NVMFTargetClientException : Exception
{
    /// <summary>
    /// Keeps the message and inner exception of e, but not e itself.
    /// </summary>
    public NVMFTargetClientException(Exception e) : base(e.Message, e.InnerException)
    {
    }

    public NVMFTargetClientException(string message) : base(message)
    {
    }

    public NVMFTargetClientException(string message, Exception innerExeption) : base(message, innerExeption)
    {
    }
}
