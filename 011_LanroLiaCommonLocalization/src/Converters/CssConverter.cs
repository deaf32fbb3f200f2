/*
 * Turns the text ranges of one table cell into a single string. Each non-blank range is preceded
 * by a brace-enclosed list of quoted style pairs, and ranges are joined by '/'. Font names are
 * mapped through the PropertyTable passed in. The shared _cssText buffer is rebuilt for every
 * range, so one instance serves one Convert call at a time.
 */
using System;
using System.Text;
using LanroLia.Common.Localization.Converters.Models;

namespace LanroLia.Common.Localization.Converters
{
    internal sealed class CssConverter
    {
        private const string ColorProperty = "color";
        private const string FontStyleProperty = "fontStyle";
        private const string FontFamilyProperty = "fontFamily";
        private const string FontWeightProperty = "fontWeight";
        private const string TextDecorationProperty = "textDecoration";

        private const string ItalicValue = "italic";
        private const string BoldValue = "bold";
        private const string UnderlineValue = "underline";
        private const string LineThroughValue = "lineThrough";
        private const string UnderlineLineThroughValue = "underline lineThrough";

        private const string DefaultColor = "black";

        private readonly PropertyTable _propTable;
        /// <summary>
        /// Scratch buffer for the style block of the current range: AppendToCss writes into it and
        /// Convert copies it out.
        /// </summary>
        private readonly StringBuilder _cssText;

        public CssConverter(PropertyTable propertyTable)
        {
            _propTable = propertyTable ?? throw new ArgumentNullException(nameof(propertyTable));
            _cssText = new StringBuilder(512);
        }

        public string Convert(TableCell cell)
        {
            var sb = new StringBuilder(256);

            foreach (var range in cell)
            {
                if (string.IsNullOrWhiteSpace(range.Text))
                    continue;

                _cssText.Clear();

                var tf = range.Formatting;
                if (!string.IsNullOrEmpty(tf.TextColor))
                {
                    AppendToCss(ColorProperty, tf.TextColor);
                }

                // A range in any font other than the default gets a replacement family from the
                // property table, which throws if that font has no mapping.
                if (tf.FontName != _propTable.DefaultFont)
                {
                    AppendToCss(FontFamilyProperty, _propTable.GetFontForReplacement(tf.FontName));
                }

                if (tf.IsItalic)
                {
                    AppendToCss(FontStyleProperty, ItalicValue);
                }

                // Bold is shown only by switching to the table's bold font, and only for ranges in
                // the default font.
                if (tf.IsBold && tf.FontName == _propTable.DefaultFont)
                {
                    AppendToCss(FontFamilyProperty, _propTable.BoldFont);
                }

                if (tf.IsStrikeout && tf.IsUnderline)
                {
                    AppendToCss(TextDecorationProperty, UnderlineLineThroughValue);
                }
                else if (tf.IsUnderline)
                {
                    AppendToCss(TextDecorationProperty, UnderlineValue);
                }
                else if (tf.IsStrikeout)
                {
                    AppendToCss(TextDecorationProperty, LineThroughValue);
                }

                // A cell with one unstyled range is returned as plain trimmed text with no style
                // block.
                if (cell.Ranges.Count == 1 && _cssText.Length == 0)
                    return cell.Text.Trim(); // simple case: return as is

                // In a multi-range cell every range needs a block. Italic 'Hello' then plain
                // 'World' gives {'fontStyle':'italic'}Hello/{'color':'black'}World.
                if (_cssText.Length == 0)
                {
                    AppendToCss(ColorProperty, DefaultColor);
                }

                _cssText.Append('}');

                sb.Append(_cssText);
                sb.Append(range.Text.Trim());
                sb.Append('/');
            }

            // Drops the separator after the last range.
            if (sb.Length > 0 && sb[sb.Length - 1] == '/')
                sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        /// <summary>
        /// The first pair opens the block with '{' and later pairs are separated by commas; Convert
        /// adds the closing brace.
        /// </summary>
        private void AppendToCss(string property, string value)
        {
            if (_cssText.Length == 0)
                _cssText.Append('{');
            else
                _cssText.Append(',');

            _cssText.Append($"'{property}':'{value}'");
        }
    }
}
