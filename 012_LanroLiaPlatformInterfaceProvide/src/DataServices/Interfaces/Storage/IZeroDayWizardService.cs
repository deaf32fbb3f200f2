/*
 * Declares setting whether the zero-day wizard runs and reading its settings as a DTO.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage
{
    public interface IZeroDayWizardService
    {
        void SetZeroDayWizardStatus(bool run);
        DtoZeroDayWizardSettings GetZeroDayWizardSettings();
    }
}
