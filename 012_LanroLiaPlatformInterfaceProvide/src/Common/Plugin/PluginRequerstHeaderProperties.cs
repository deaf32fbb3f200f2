/*
 * Header names under which plugin requests carry a gateway URL and session id.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Plugin
{
    public static class PluginRequerstHeaderProperties
    {
        public const string ApiGateway = "vmware-api-gateway-url";
        public const string ApiSessionId = "vmware-api-session-id";
    }
}
