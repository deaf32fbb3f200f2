/*
 * Provides one user's UI settings, their localized resources and the settings view model. It
 * merges stored main settings with zero-day wizard flags into a model. Changes are saved back
 * through the strategy, and the user's resources are rebound to the chosen language. The
 * constructor runs in a fixed order: providers first, then resource binding, then the view
 * settings creator, then the reload flag.
 */
using LanroLia.Common.Configuration;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Localization;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Creators;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders.DataProvidersStrategy;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Storage;
using LanroLia.Utils;
using Microsoft.Extensions.Configuration;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services.Implementations
{
    /// <summary>
    /// UI User Setting provider
    /// </summary>
    public class UserUserUiSettingsProvider : IUserUiSettingsProvider
    {
        #region Fields
        /// <summary>
        /// Configuration key that decides whether localization resources are reloaded before each
        /// read of UiResourceLocalization.
        /// </summary>
        private const string ReloadPerRequestKey = "Localization:ReloadPerRequest";
        private string _userId;
        private NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();
        private UiMainSettingsProviderStrategy _mainSettingsProvider;
        private UserAccessViewSettings _usersViewSettings;
        private bool _reloadPerRequest;
        private ZeroDayWizardService _zeroDayWizardService;
        #endregion

        #region Properties

        /// <summary>
        /// Gets Main User Ui Settings.
        /// </summary>
        /// <returns>UIMainSettingsModel object</returns>
        public UIMainSettingsModel UiMainSettings => GetMainSettings();

        /// <summary>
        /// Gets Detailed User Ui Settings.
        /// </summary>
        public UiDetailedSettingsModel DetailedUiSettings => _usersViewSettings.GetDetailedSettingsModel();

        /// <summary>
        /// Gets Ui Resource Localization.
        /// </summary>
        public AllResourcesLocalizationModel UiResourceLocalization
        {
            get
            {
                // When reloading per request is enabled, resources are refreshed before the user's
                // items are read, so edits show up without a restart.
                if (_reloadPerRequest)
                {
                    Singleton<LocalizationsProvider>.Instance.ReloadResources();
                }
                return new AllResourcesLocalizationModel(Singleton<LocalizationsProvider>.Instance.GetUserResources(_userId).LocalizedItems);
            }
        }

        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="UserUserUiSettingsProvider"/> class.
        /// </summary>
        /// <param name="userId">User ID.</param>
        public UserUserUiSettingsProvider(string userId)
        {
            _userId = userId;
            _logger.Debug($"Initializing UI settings provider for user ID '{ userId}'.");

            // This provider and the wizard service must be set before UiMainSettings is read on
            // the next lines, because GetMainSettings uses both.
            _mainSettingsProvider = new UiMainSettingsProviderStrategy(_userId);
            _zeroDayWizardService = Singleton<ZeroDayWizardService>.Instance;
            // The property builds a new model on each read, so the value is kept in a local and
            // not re-read.
            var uiMainSettings = UiMainSettings;
            if (uiMainSettings != null)
            {       
                _logger.Debug("Binding user resources.");
                Singleton<LocalizationsProvider>.Instance.BindUserResources(_userId, uiMainSettings.Language);
            }

            _logger.Debug("Initializing user access view settings.");
            // The creator receives this instance while construction is still running. At this
            // point _reloadPerRequest still holds its default of false.
            _usersViewSettings = new UserAccessViewSettingsCreator(this, _userId).Create();

            _logger.Debug("Getting reload per request settings.");
            // A missing configuration value falls back to false, which turns per-request reloading
            // off.
            _reloadPerRequest = VSAManagmentRestProvider.Platform.Parameters.AppConfig.GetValue(ReloadPerRequestKey, false);
        }
        #endregion
        
        #region Methods

        /// <summary>
        /// Changes the user UI.
        /// </summary>
        /// <param name="settingsParams">Settings for change.</param>
        /// <returns>Result stae</returns>
        public bool ChangeSettings(UISettingsParams settingsParams)
        {
            // The model is built fresh from storage, and the update below changes only this copy
            // until SetObject saves it.
            var uiMainSettings = UiMainSettings;
            if (uiMainSettings == null)
            {
                return false;
            }

            uiMainSettings.Update(settingsParams.Language, settingsParams.Theme, false);

            // Only the fields that ConvertFromModel copies are saved. The wizard flags are not
            // part of the stored DTO.
            _mainSettingsProvider.SetObject(ConvertFromModel(uiMainSettings));

            // Rebinding after the save makes later resource lookups for this user use the new
            // language.
            Singleton<LocalizationsProvider>.Instance.BindUserResources(_userId, uiMainSettings.Language);
            return true;
        }

        /// <summary>
        /// Clears  settings.
        /// </summary>
        public void ClearSettings()
        {
            // The current settings are read first so that the removal gets a DTO carrying their Id
            // and values.
            _mainSettingsProvider.RemoveObject(ConvertFromModel(UiMainSettings));
        }

        #endregion

        #region Auxiliary methods

        /// <summary>
        /// Gets Main User Ui Settings.
        /// </summary>
        /// <returns>Ui Model object</returns>
        private UIMainSettingsModel GetMainSettings()
        {
            _logger.Debug("Getting main UI settings.");
            DtoUiMainSettings dtoUiMainSettings = _mainSettingsProvider.GetObject();
            // The wizard flags come from a separate shared service, not from the user's stored
            // settings.
            DtoZeroDayWizardSettings dtoZeroDayWizardSettings = _zeroDayWizardService.GetZeroDayWizardSettings();
            // Language and theme are stored as integers and cast to their enums here.
            // ConvertFromModel casts them back the same way.
            UIMainSettingsModel uiSettings = new UIMainSettingsModel(dtoUiMainSettings.Id, (LanguageType)dtoUiMainSettings.Language, (ThemeType)dtoUiMainSettings.Theme,
                        dtoUiMainSettings.DemoMode, dtoZeroDayWizardSettings.RunZeroDayWizard, dtoZeroDayWizardSettings.ShowEULA)
                        { Sidebar = dtoUiMainSettings.Sidebar };

            return uiSettings;
        }

        private DtoUiMainSettings ConvertFromModel(UIMainSettingsModel uiMainSettingsModel)
        {
            // The mapping is the reverse of GetMainSettings, minus RunZeroDayWizard and ShowEULA,
            // which belong to the wizard service.
            DtoUiMainSettings object4Save = new DtoUiMainSettings
            {
                DemoMode = uiMainSettingsModel.DemoMode,
                Id = uiMainSettingsModel.Id,
                Language = (int)uiMainSettingsModel.Language,
                Sidebar = uiMainSettingsModel.Sidebar,
                Theme = (int)uiMainSettingsModel.Theme,
 
            };

            return object4Save;
        }

        #endregion
    }
}
