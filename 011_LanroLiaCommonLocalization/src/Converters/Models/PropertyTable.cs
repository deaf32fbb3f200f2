/*
 * Reads the settings table of a localization document into the default font, the bold font and the
 * language, plus a map from source font names to replacement fonts. Row 0 is the header, and each
 * later row is a name/value pair whose name is matched case-insensitively. All rows after a
 * 'fonts' row are read as font mappings.
 */
using System;
using System.Collections.Generic;

namespace LanroLia.Common.Localization.Converters.Models
{
    internal sealed class PropertyTable
    {
        private const string DefaultFontKey = "defaultfont";
        private const string BoldFontKey = "boldfont";
        private const string LanguageKey = "language";
        private const string FontsKey = "fonts";

        private readonly Dictionary<string, string> _fonts;

        public string DefaultFont { get; }
        public string BoldFont { get; }
        public string Language { get; }

        public PropertyTable(Table table)
        {
            if (table == null)
                throw new ArgumentNullException(nameof(table));

            _fonts = new Dictionary<string, string>();

            for (int i = 1; i < table.Rows.Count; i++)
            {
                var row = table.Rows[i];

                switch(row.Cells[0].Text.ToLowerInvariant())
                {
                    case DefaultFontKey:
                        DefaultFont = row.Cells[1].Text;
                        break;

                    case BoldFontKey:
                        BoldFont = row.Cells[1].Text;
                        break;

                    case LanguageKey:
                        Language = row.Cells[1].Text;
                        break;

                    case FontsKey:
                        // The shared index consumes all remaining rows, so nothing after 'fonts'
                        // is read as a setting. A repeated font name makes Add throw.
                        for (i++; i < table.Rows.Count; i++)
                        {
                            _fonts.Add(table.Rows[i].Cells[0].Text, table.Rows[i].Cells[1].Text);
                        }
                        break;
                }
            }

            // Unknown names are ignored and a repeated setting keeps its last value. All three
            // settings must be non-empty.
            if (string.IsNullOrEmpty(DefaultFont))
                ThrowRequiredPropertyNotFound(nameof(DefaultFont), nameof(table));

            if(string.IsNullOrEmpty(BoldFont))
                ThrowRequiredPropertyNotFound(nameof(BoldFont), nameof(table));

            if (string.IsNullOrEmpty(Language))
                ThrowRequiredPropertyNotFound(nameof(Language), nameof(table));
        }
        
        private void ThrowRequiredPropertyNotFound(string property, string paramName)
        {
            throw new ArgumentException($"Required property '{property}' not found.", paramName);
        }

        /// <summary>
        /// Exact, case-sensitive lookup. A font missing from the mapping rows throws instead of
        /// falling back to the default.
        /// </summary>
        public string GetFontForReplacement(string fontName)
        {
            if (_fonts.TryGetValue(fontName, out var replacement))
                return replacement;

            throw new InvalidOperationException("Replacement font not found.");
        }
    }
}
