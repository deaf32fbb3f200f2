/*
 * Outcome of an appliance upgrade: whether it completed, the version now running, and any error
 * text.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Appliance
{
    public class UpgradeResult
    {
        public bool IsUpgraded { get; set; }
        public Version CurrentVersion { get; set; }
        public string ErrorMessage { get; set; }
    }
}
