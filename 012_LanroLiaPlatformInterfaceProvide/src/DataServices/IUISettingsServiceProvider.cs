/*
 * Declares two interfaces with identical members for reading the UI main settings, the detailed
 * settings and the resource localization, changing settings from parameters, and clearing them.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public interface IUISettingsServiceProvider
    {
        UIMainSettingsModel UiMainSettings { get; }
        UiDetailedSettingsModel DetailedUiSettings { get; }
        AllResourcesLocalizationModel UiResourceLocalization { get; }
        /// <summary>
        /// Returns a bool rather than an asynchronous result, so success or failure is known when
        /// the call returns.
        /// </summary>
        bool ChangeSettings(UISettingsParams uiSettingsParams);
        void ClearSettings();
    }
    /// <summary>
    /// Has the same members as IUISettingsServiceProvider but is a separate type, so a value of one
    /// cannot be used where the other is required.
    /// </summary>
    public interface IUserUiSettingsProvider
    {
        UIMainSettingsModel UiMainSettings { get; }
        UiDetailedSettingsModel DetailedUiSettings { get; }
        AllResourcesLocalizationModel UiResourceLocalization { get; }
        bool ChangeSettings(UISettingsParams uiSettingsParams);
        void ClearSettings();
    }
}
