using System.Collections.Generic;

namespace LanroLia.Common.Localization
{
    /// <summary>
    /// One language's localized strings, as loaded by <see cref="LocalizationResourcesManager"/>.
    /// </summary>
    public interface ILocalizedResources
    {
        LanguageUID Language { get; }

        IEnumerable<KeyValuePair<string, string>> LocalizedItems { get; }

        string GetString(string key);
    }
}
