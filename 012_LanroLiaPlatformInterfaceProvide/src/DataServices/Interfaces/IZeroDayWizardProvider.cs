/*
 * Declares running the zero-day wizard with parameters and resetting it, both returned as
 * asynchronous operation results.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    public interface IZeroDayWizardProvider
    {
        AsyncOperationResult Run(ZeroDayWizardParams zeroDayWizardParams);

        AsyncOperationResult Reset();
    }
}
