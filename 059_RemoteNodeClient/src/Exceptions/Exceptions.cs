using System;
using System.Net;

namespace RemoteNodeClient
{
    /// <summary>
    /// A partner node answered with an error status; Content is the body it sent.
    /// </summary>
    public class ClientResponseException : Exception
    {
        public HttpStatusCode StatusCode { get; }
        public string Content { get; }

        public ClientResponseException(HttpStatusCode statusCode, string message, string content) : base(message)
        {
            StatusCode = statusCode;
            Content = content;
        }
    }
}

namespace RemoteNodeClient.Exceptions
{
    /// <summary>
    /// A task started on a partner node ended faulted or cancelled.
    /// </summary>
    public class FailedPartnerTaskException : Exception
    {
        public PartnerTask Task { get; }

        public FailedPartnerTaskException(PartnerTask task)
            : base($"The partner task '{task.TaskId}' finished with status '{task.Status}': {task.Message}")
        {
            Task = task;
        }
    }
}
