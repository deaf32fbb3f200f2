using System;

namespace LanroLia.Common.EnumExtenssions
{
    /// <summary>
    /// Locale string (e.g. "en-us") of an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LocaleIdAttribute : Attribute
    {
        public LocaleIdAttribute(string localeId)
        {
            LocaleId = localeId;
        }

        public string LocaleId { get; }
    }
}
