/*
 * Front object for one user's UI main settings. GetObject, SetObject and RemoveObject forward
 * straight to the UiMainSettingsProviderJson built in the constructor, so they share its per-user
 * storage key, its defaults and its null handling. ConvertFromModel maps a UIMainSettingsModel
 * onto the DTO shape.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;
using UserManagement.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders.DataProvidersStrategy
{
    public class UiMainSettingsProviderStrategy
    {
        private UiMainSettingsProviderJson _uiMainSettingsProviderJson;
        private NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        public UiMainSettingsProviderStrategy(string userId)
        {
            // The user id given here decides which stored record every forwarded call reads,
            // writes or deletes.
            _uiMainSettingsProviderJson = new UiMainSettingsProviderJson(userId);
        }

        public DtoUiMainSettings GetObject()
        {
            var uiObj = _uiMainSettingsProviderJson.GetObject();
            return uiObj;
        }

        public void SetObject(DtoUiMainSettings uiMainSetings)
        {
            _uiMainSettingsProviderJson.SetObject(uiMainSetings);
        }

        public void RemoveObject(DtoUiMainSettings obj)
        {
            _uiMainSettingsProviderJson.RemoveObject(obj);
        }

        /// <summary>
        /// Language and Theme are stored as their integer enum values, the same mapping the JSON
        /// provider uses for its defaults.
        /// </summary>
        private DtoUiMainSettings ConvertFromModel(UIMainSettingsModel uiMainSettingsModel)
        {
            return new DtoUiMainSettings()
            {
                DemoMode = uiMainSettingsModel.DemoMode,
                Id = uiMainSettingsModel.Id,
                Language = (int)uiMainSettingsModel.Language,
                Sidebar = uiMainSettingsModel.Sidebar,
                Theme = (int)uiMainSettingsModel.Theme
            };
        }
    }
}
