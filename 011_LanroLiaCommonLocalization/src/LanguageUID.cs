/*
 * Supported languages, numbered from one, each tagged with its locale string.
 */
using LanroLia.Common.EnumExtenssions;

namespace LanroLia.Common.Localization
{
    public enum LanguageUID
    {
        [LocaleId("en-us")]
        EN = 1,
        [LocaleId("ru")]
        RU,
        [LocaleId("de")]
        DE,
    };
}
