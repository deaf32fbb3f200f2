/*
 * Exception type that carries only a message, passed unchanged to System.Exception.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware
{
    public class VCenterPluginException : System.Exception
    {
		public VCenterPluginException(string message) : base(message)
		{
		}
    }
}
