/*
 * Carries the client's IP address and agent string for a request, for example into SSO logout
 * calls.
 */
using System.Net;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;

public class RequestContext
{
    public IPAddress ClientIpAddress { get; set; }

    public string ClientAgent { get; set; }

    public RequestContext(IPAddress clientIpAddress, string clientAgent)
    {
        ClientIpAddress = clientIpAddress;
        ClientAgent = clientAgent;
    }
}
