/*
 * Holds the HTTP header names that AccountController.LoginSSO binds to receive the gateway URL and
 * the session id.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware
{
    internal static class PluginRequerstHeaderProperties
    {
        public const string ApiGateway = "vmware-api-gateway-url";
        public const string ApiSessionId = "vmware-api-session-id";
    }
}
