/*
 * Holds localized resource sets and each user's chosen language. The constructor reads options
 * from the Localization section of the app configuration, builds the resource manager and loads
 * its resources. BindUserResources records a user's language, and GetUserResources returns that
 * binding, or the default set for a user who is not bound. ReloadResources reloads the manager's
 * resources. User bindings sit in a concurrent dictionary, so binding and lookup can run on
 * several threads.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Localization;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;
using LanroLia.Utils;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Localization {
    public class LocalizationsProvider : Singleton<LocalizationsProvider> {

        private const string LocalizationSectionKey = "Localization";

        /// <summary>
        /// Maps a user id to the resource set bound for that user; nothing here removes entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, ILocalizedResources> _usersResources;
        private LocalizationResourcesManager _localizationResources;

        protected LocalizationsProvider() {

            LocalizationResourcesManager.LocalizationOptions options = VSAManagmentRestProvider.Platform.Parameters.AppConfig.GetSection(LocalizationSectionKey).Get<LocalizationResourcesManager.LocalizationOptions>();

            _usersResources = new ConcurrentDictionary<string, ILocalizedResources>();

            _localizationResources = new LocalizationResourcesManager(options);
            _localizationResources.ReloadResources(null);


        }
        
        public ILocalizedResources GetUserResources(string userId) {

            // A user who is not bound gets the default set without being added to the map, so a
            // later bind still takes effect.
            if (!_usersResources.TryGetValue(userId, out var resources)) {
                resources = _localizationResources.GetResourcesDefault();
            }

            return resources;
        }
        
        public ILocalizedResources GetDefaultResources() {
            
            var resources = _localizationResources.GetResourcesDefault();
            
            return resources;
        }

        public bool BindUserResources(string userId, LanguageType language) {
            
            ILocalizedResources resources = _localizationResources.GetResources(MapToCommonLanguage(language));
            
            // TryAdd fails when the user already has a binding, and the indexer then overwrites
            // it, so binding again replaces the earlier language; the method always returns true.
            if (!_usersResources.TryAdd(userId, resources)) {
                _usersResources[userId] = resources;
            }

            return true;
        }
        
        public void ReloadResources() {
            
            _localizationResources.ReloadResources(null);
        }
        
        /// <summary>
        /// Any language not listed here falls back to EN.
        /// </summary>
        private LanguageUID MapToCommonLanguage(LanguageType localLanguage) {
            
            var language = LanguageUID.EN;
            
            switch (localLanguage) {
                
                case LanguageType.DE:                
                    language = LanguageUID.DE;                
                    break;
                
                case LanguageType.EN:                
                    language = LanguageUID.EN;               
                    break;
                
                case LanguageType.RU:                
                    language = LanguageUID.RU;               
                    break;
            }

            return language;
        }
    }
}
