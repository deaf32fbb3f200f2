/*
 * Reads an HTML document of tables into a LocalizationResourceRaw. Each table is first turned into
 * Table, TableRow and TableCell models, where a cell holds one TextRange per text node, with
 * formatting gathered from the enclosing tags and their styles. The first table must be a
 * Property/Value table and becomes a PropertyTable that gives the language and fonts. Each later
 * table must be a String ID/Translation table, and every row after its header becomes one
 * key/value pair whose value is rendered by CssConverter. The parsed document is kept in _currDoc
 * only while a conversion runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AngleSharp;
using AngleSharp.Css.Dom;
using AngleSharp.Css.Parser;
using AngleSharp.Css.Values;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Carbon.Color;
using Carbon.Css;
using LanroLia.Common.Localization.Converters.Models;

namespace LanroLia.Common.Localization.Converters
{
    public sealed partial class Html2XmlConverter
    {
        private readonly IConfiguration _config;
        private readonly IBrowsingContext _context;
        private readonly HtmlParser _parser;
        private IHtmlDocument _currDoc;

        public Html2XmlConverter()
        {
            // CSS support is enabled on the configuration, and the parser is bound to a context
            // built from it so that parsed documents carry their style information.
            _config = Configuration.Default.WithDefaultLoader().WithCss();
            _context = BrowsingContext.New(_config);
            _parser = new HtmlParser(default(HtmlParserOptions), context: _context);
        }

        public LocalizationResourceRaw Convert(string source)
        {
            return ConvertInternal(_parser.ParseDocument(source));
        }

        public LocalizationResourceRaw Convert(Stream source)
        {
            return ConvertInternal(_parser.ParseDocument(source));
        }

        private LocalizationResourceRaw ConvertInternal(IHtmlDocument document)
        {
            try
            {
                // Cleared again in the finally block, so no document is held once the call returns
                // or throws.
                _currDoc = document;

                var tables = document.QuerySelectorAll<IHtmlTableElement>("table").Select(ParseTable).ToArray();

                ValidateDocument(tables);

                // Building the property table throws if DefaultFont, BoldFont or Language is
                // missing, which aborts the conversion.
                var properties = new PropertyTable(tables[0]);
                var cssConverter = new CssConverter(properties);

                var res = new LocalizationResourceRaw();
                res.Language = ParseLanguageUID(properties.Language);

                // The list is sized from the second table only; later localization tables simply
                // grow it.
                var localizationData = new List<SerializebleKeyValuePair<string, string>>(tables[1].RowCount);

                // Rows of all localization tables are flattened, skipping each table's header row.
                // The key is the first cell's text as is, while the second cell goes through style
                // conversion.
                foreach (var row in tables.Skip(1).SelectMany(i => i.Rows.Skip(1)))
                {
                    var text = cssConverter.Convert(row.Cells[1]);
                    localizationData.Add(new SerializebleKeyValuePair<string, string>() { Key = row.Cells[0].Text, Value = text });
                }

                res.LocalizationData = localizationData.ToArray();
                return res;
            }
            finally
            {
                _currDoc = null;
            }
        }

        private Table ParseTable(IHtmlTableElement tableElem)
        {
            var table = new Table();

            foreach (var row in tableElem.Rows)
            {
                var tableRow = ParseTableRow(row);
                table.Rows.Add(tableRow);
            }

            return table;
        }

        private TableRow ParseTableRow(IHtmlTableRowElement rowElem)
        {
            var row = new TableRow();

            foreach (var cell in rowElem.Cells)
            {
                var tableCell = ParseTableCell(cell);
                row.Cells.Add(tableCell);
            }

            return row;
        }

        private TableCell ParseTableCell(IHtmlTableCellElement cellElem)
        {
            var cell = new TableCell();

            // A blank cell yields no ranges, so the style converter returns an empty string for
            // it.
            if (string.IsNullOrWhiteSpace(cellElem.TextContent))
                return cell;

            // Each text node becomes a range with collapsed whitespace. An interior
            // whitespace-only node becomes a single space, which CssConverter later skips.
            foreach (var textNode in GetAllTextNodes(cellElem))
            {
                cell.Ranges.Add(new TextRange
                {
                    Text = TrimInnerWhiteSpace(textNode.TextContent),
                    Formatting = GetTextFormatting(cellElem, textNode),
                });
            }

            return cell;
        }

        private TextFormatting GetTextFormatting(IElement rootElem, IText textNode)
        {
            var tf = new TextFormatting();

            // Walks upward from the text node's parent and stops before the cell element, so every
            // enclosing tag adds its flags. Style reading is retried at each level while FontName
            // is still null.
            for (var elem = textNode.ParentElement; elem != rootElem; elem = elem.ParentElement)
            {
                if (tf.FontName == null)
                {
                    TryReadStyle(elem, tf, true);
                }

                SetTextFormatting(elem, tf);
            }

            // If no ancestor supplied a font, the parent is read through ReadStyle, which throws
            // when no style is found. A text node placed directly in the cell reaches only this
            // step.
            if(tf.FontName == null)
            {
                ReadStyle(textNode.ParentElement, tf);
            }

            return tf;
        }

        private IList<IText> GetAllTextNodes(IElement rootElem)
        {
            // Drops leading and trailing whitespace-only text nodes but keeps those between words:
            // nodes ' ', 'a', ' ', 'b', ' ' leave 'a', ' ', 'b'. An all-blank cell gives an empty
            // list.
            var nodes = rootElem.GetNodes<IText>().SkipWhile(i => string.IsNullOrWhiteSpace(i.Text)).ToList();

            // Scans from the end for the last non-blank node and cuts everything after it.
            for (int k = nodes.Count - 1; k >= 0; k--)
            {
                if (!string.IsNullOrWhiteSpace(nodes[k].Text))
                {
                    nodes.RemoveRange(k + 1, nodes.Count - (k + 1));
                    break;
                }
            }

            return nodes;
        }

        private TextRange ParseTextRange(IElement elem)
        {
            return new TextRange
            {
                Formatting = ParseTextFormatting(elem),
                Text = TrimInnerWhiteSpace(elem.TextContent)
            };
        }

        private TextRange ParseTextRange(AngleSharp.Dom.INode child, IElement parent)
        {
            var tf = new TextFormatting();
            ReadStyle(parent, tf);

            return new TextRange()
            {
                Text = TrimInnerWhiteSpace(child.TextContent),
                Formatting = tf
            };
        }

        /// <summary>
        /// Follows the chain of first element children down to the innermost element, collecting
        /// tag flags on the way, then reads the style from that innermost element.
        /// </summary>
        private TextFormatting ParseTextFormatting(IElement elem)
        {
            var tf = new TextFormatting();

            while(true)
            {
                SetTextFormatting(elem, tf);

                if (elem.FirstElementChild == null)
                    break;
                
                elem = elem.FirstElementChild;
            }

            ReadStyle(elem, tf);
            return tf;
        }

        private void ReadStyle(IElement elem, TextFormatting tf)
        {
            // Tries TryReadStyle with true and then with false, and throws only when both fail.
            if (!TryReadStyle(elem, tf, true) && !TryReadStyle(elem, tf, false))
                throw new InvalidOperationException($"Cannot get font-family style information associated with text element: '{elem.TextContent}'.");
        }

        private static string GetFontName(CssValue value)
        {   
            string TrimQuotes(string s)
            {
                return s.Trim('"', '\'');
            }

            // A quoted string loses its quotes. A comma-separated list yields its first family, so
            // "Arial", sans-serif gives Arial. Any other non-empty list is taken whole as text, as
            // for an unquoted multi-word name. Empty lists and other value kinds throw.
            switch(value)
            {
                case CssString cvs:
                    return TrimQuotes(cvs.Text);

                case CssValueList cvl when cvl.Count > 0:
                    return cvl.Seperator == ValueSeperator.Comma ? GetFontName(cvl[0]) : TrimQuotes(value.ToString());
            }

            throw new ArgumentException($"Unsupported css value type '{value.Kind}'.");
        }

        private static string GetColor(CssValue value)
        {
            switch (value)
            {
                case CssString cvs:
                    return cvs.Text;

                // rgb and rgba functions are parsed into Rgba32 and returned in its string form.
                // String values pass through unchanged, and anything else throws.
                case CssFunction cf when cf.Name == "rgba" || cf.Name == "rgb":
                    return Rgba32.Parse(cf.ToString()).ToString();
            }

            throw new ArgumentException($"Unsupported css value type '{value.Kind}'.");
        }

        private static void SetTextFormatting(IElement elem, TextFormatting tf)
        {
            // Tag names are compared in upper case, as the HTML DOM reports them. P and SPAN add
            // nothing, and any other tag inside a cell throws, which stops the whole conversion.
            switch (elem.TagName)
            {
                case "B":
                case "STRONG":
                    tf.IsBold = true;
                    break;

                case "I":
                case "EM":
                    tf.IsItalic = true;
                    break;

                case "S":
                case "DEL":
                    tf.IsStrikeout = true;
                    break;

                case "U":
                    tf.IsUnderline = true;
                    break;

                case "P":
                case "SPAN":
                    break;

                default:
                    throw new ArgumentException($"Unsupported '{elem.TagName}' element while processing text formatting.");
            }
        }

        /// <summary>
        /// Collapses each run of whitespace to one space without trimming the ends, so '  x  y '
        /// becomes ' x y '. Null, empty or all-whitespace input gives a single space.
        /// </summary>
        private static string TrimInnerWhiteSpace(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return " ";

            var sb = new StringBuilder(s.Length);

            for (int k = 0; k < s.Length; k++)
            {
                if (char.IsWhiteSpace(s[k]))
                {
                    sb.Append(' ');
                    for (k++; k < s.Length; k++)
                    {
                        if (!char.IsWhiteSpace(s[k]))
                        {
                            sb.Append(s[k]);
                            break;
                        }
                    }
                }
                else
                {
                    sb.Append(s[k]);
                }
            }

            return sb.ToString();
        }

        private static LanguageUID ParseLanguageUID(string language)
        {
            // Matched case-insensitively against the LocaleId strings of LanguageUID, so 'EN-US'
            // gives EN while plain 'en' is rejected.
            switch (language.ToLowerInvariant())
            {
                case "en-us": return LanguageUID.EN;
                case "ru": return LanguageUID.RU;
                case "de": return LanguageUID.DE;
                default: throw new ArgumentException($"Language '{language}' is not supported.", nameof(language));
            }
        }

        private static void ValidateDocument(Table[] tables)
        {
            if (tables.Length < 2)
            {
                throw new InvalidOperationException("HTML document does not have properties and/or localization table[-s].");
            }

            // Headers must match exactly, and only the first two cells of each table's first row
            // are checked.
            if (tables[0].FirstRow.Cells[0].Text != "Property" || tables[0].FirstRow.Cells[1].Text != "Value")
            {
                throw new InvalidOperationException("Invalid format of property table header.");
            }

            foreach (var table in tables.Skip(1))
            {
                if (table.FirstRow.Cells[0].Text != "String ID" || table.FirstRow.Cells[1].Text != "Translation")
                {
                    throw new InvalidOperationException("Invalid format of localization table header.");
                }
            }
        }
    }
}
