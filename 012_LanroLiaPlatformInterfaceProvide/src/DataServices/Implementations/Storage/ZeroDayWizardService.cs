/*
 * Holds the single shared instance that reads and writes zero-day wizard settings through a
 * JSON-backed settings provider. The private constructor means instances come only from the
 * Singleton base. SetZeroDayWizardStatus reads the whole settings object, changes only the run
 * flag and writes it back. The other fields keep the values just read.
 */
using LanroLia.Utils;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;


namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Storage
{
    public class ZeroDayWizardService : Singleton<ZeroDayWizardService>, IZeroDayWizardService
    {
        private ZeroDayWizardSettingsProviderJson _zeroDayWizardSettingsProviderJson;

        private ZeroDayWizardService()
        {
            _zeroDayWizardSettingsProviderJson = new ZeroDayWizardSettingsProviderJson();
        }

        public void SetZeroDayWizardStatus(bool run)
        {
            // Must read before writing, so the stored settings are preserved and only
            // RunZeroDayWizard changes.
            var settings = _zeroDayWizardSettingsProviderJson.GetObject();
            settings.RunZeroDayWizard = run;
            _zeroDayWizardSettingsProviderJson.SetObject(settings);
        }

        public DtoZeroDayWizardSettings GetZeroDayWizardSettings()
        {
            var run = _zeroDayWizardSettingsProviderJson.GetObject();
            return run;
        }
    }
}
