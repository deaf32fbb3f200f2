/*
 * Gets, sets and removes a stored DtoZeroDayWizardSettings object.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.VSA.DataProviders
{
    public interface IZeroDayWizardSettingsProvider
    {
        DtoZeroDayWizardSettings GetObject();

        void SetObject(DtoZeroDayWizardSettings settings);

        void RemoveObject(DtoZeroDayWizardSettings obj);
    }
}
