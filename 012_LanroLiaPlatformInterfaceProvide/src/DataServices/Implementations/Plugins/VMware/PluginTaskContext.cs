/*
 * Groups a vCenter service user with the vCenter's IP address, FQDN and GUID as plain settable
 * properties, none of which are checked or defaulted.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware
{
    public class PluginTaskContext
    {
        public VCenterUser VCenterServiceUser {  get; set; }

        public string VCenterIP {  get; set; }

        public string VCenterFQDN {  get; set; }

        public string VCenterGUID { get; set; }
    }
}
