/*
 * Strings for one language, loaded from an HTML localization file and looked up by key.
 */
using System.Collections.Generic;
using System.Linq;
using NLog;
using LanroLia.Common.Log;

namespace LanroLia.Common.Localization
{
    internal class LocalizedStringResource : ILocalizedResources
    {
        private Dictionary<string, string> _localizedItems;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger(); 

        public LocalizedStringResource(string resourcePath)
        {
            var resLoader = new LocalizationHtmlResourceProvider();

            var res = resLoader.LoadLocalizationResource(resourcePath);

            // On a failed load the items stay null and Language keeps its default value, so
            // GetString then returns every key unchanged.
            if (res == null)
            {
                _logger.Warn($"No localization data provided for resource [Path:'{resourcePath}']");
                return;
            }

            // ToDictionary throws if the file repeats a key.
            _localizedItems = res.LocalizationData.ToDictionary(k => k.Key, v => v.Value);

            if (_localizedItems == null)
            {
                _logger.Warn($"No localization data provided for resource [Path:'{resourcePath}']");
            }
            Language = res.Language;
        }

        public LanguageUID Language { get; }
        public IEnumerable<KeyValuePair<string, string>> LocalizedItems => _localizedItems;
        public string GetString(string key)
        {
            if (_localizedItems == null)
                return key;

            if (_localizedItems.TryGetValue(key, out var res))
                return res;

            _logger.Warn($"Localization key '{key}' not found!");
            // A missing key comes back with a leading asterisk, so 'Title' becomes '*Title'.
            return BuildNonLocalizedString(key);
        }

        private string BuildNonLocalizedString(string key)
        {
            return '*' + key;
        }
    }
}
