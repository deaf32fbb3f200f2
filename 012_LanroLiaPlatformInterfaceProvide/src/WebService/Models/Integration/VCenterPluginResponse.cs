/*
 * Immutable status-and-message reply: both values are fixed by a constructor and exposed through
 * get-only properties serialized as statusCode and message.
 */
using System.Net;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration
{
  [DataContract]
  public class VCenterPluginResponse
  {
    [DataMember(Name = "statusCode")]
    public HttpStatusCode StatusCode { get; }

    [DataMember(Name = "message")]
    public string Message { get; }

    public VCenterPluginResponse(HttpStatusCode statusCode, string message)
    {
      StatusCode = statusCode;
      Message = message;
    }

    /// <summary>
    /// Delegates with string.Empty, so a status-only reply carries an empty message rather than
    /// null.
    /// </summary>
    public VCenterPluginResponse(HttpStatusCode statusCode)
      : this(statusCode, string.Empty)
    {
    }
  }
}
