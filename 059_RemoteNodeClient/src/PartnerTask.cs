using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;

namespace RemoteNodeClient
{
    /// <summary>
    /// A task of a partner node as its tasks route reports it.
    /// </summary>
    public class PartnerTask
    {
        public string Id { get; set; }
        public string TaskId => Id;
        public string Status { get; set; }

        /// <summary>
        /// The task's result: its status code, message and value.
        /// </summary>
        [JsonProperty("result")]
        public object ResultValue { get; set; }

        public string Message => (ResultValue as JToken)?["message"]?.ToString();

        public bool IsFinished => Status is "RanToCompletion" or "Faulted" or "Canceled";
        public bool IsFailed => Status is "Faulted" or "Canceled";

        /// <summary>
        /// The value of the task's result, read as T.
        /// </summary>
        public T Value<T>()
        {
            var value = (ResultValue as JToken)?.ToObject<TaskResult>()?.Value;
            return value == null ? default : JToken.FromObject(value).ToObject<T>();
        }
    }

    /// <summary>
    /// The status and message of a call answered without a body of its own.
    /// </summary>
    public class ClientResponse
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
    }
}
