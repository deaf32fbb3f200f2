using System.Runtime.Serialization;
using LanroLia.Common.Storage;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.DataProviders
{
    /// <summary>
    /// Whether the EULA and the first-run wizard are still to be shown.
    /// </summary>
    [DataContract]
    public class DtoZeroDayWizardSettings
    {
        [DataMember(Name = "showEULA")] public bool ShowEULA { get; set; }

        [DataMember(Name = "runZeroDayWizard")] public bool RunZeroDayWizard { get; set; }
    }

    /// <summary>
    /// The wizard settings as one JSON data container of the persist storage, under the same id the
    /// REST provider reads them from; until saved, the wizard is to run.
    /// </summary>
    internal class ZeroDayWizardSettingsProviderJson : Events.DataProvider.DataProviderJson<DtoZeroDayWizardSettings>, IZeroDayWizardSettingsProvider
    {
        private const string ZeroDayWizardDataContainerGuid = "005B8757-6EA4-47B2-B961-4F12A402CE3E";

        public ZeroDayWizardSettingsProviderJson(IPersistStorage persistStorage) : base(persistStorage)
        {
        }

        protected override string GetUid() => ZeroDayWizardDataContainerGuid;

        protected override DtoZeroDayWizardSettings GetDefaultObject() => new DtoZeroDayWizardSettings { ShowEULA = false, RunZeroDayWizard = true };
    }
}
