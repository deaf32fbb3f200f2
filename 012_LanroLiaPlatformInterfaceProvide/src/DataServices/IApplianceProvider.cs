/*
 * Sets the contract for appliance updates. It combines read-only repository lookups over
 * UpdateAvailability with three operations: checking for updates, starting an upgrade that returns
 * an async operation result, and fetching an upgrade result by task id.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Services;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Appliance;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public interface IApplianceProvider : IServiceRepository<UpdateAvailability>
    {
        UpdateAvailability CheckApplianceUpdates();

        AsyncOperationResult StartApplianceUpgrade();

        UpgradeResult GetApplianceUpgradeResult(string taskId);
    }
}
