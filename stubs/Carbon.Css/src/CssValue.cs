// Stand-in for the Carbon.Css package (not served): parses a CSS property value into strings,
// functions and comma/space separated lists, the members 011's Html2XmlConverter reads.
using System.Text;

namespace Carbon.Css
{
    public enum NodeKind
    {
        String,
        ValueList,
        Function
    }

    public enum ValueSeperator
    {
        Space,
        Comma
    }

    public abstract class CssValue
    {
        public abstract NodeKind Kind { get; }

        /// <summary>
        /// Top-level commas make a comma list, else top-level whitespace makes a space list; a
        /// single token is a function when it reads name(...), else a string.
        /// </summary>
        public static CssValue Parse(string text)
        {
            text = (text ?? string.Empty).Trim();

            var parts = Split(text, c => c == ',');
            if (parts.Count > 1)
                return new CssValueList(parts.ConvertAll(Parse), ValueSeperator.Comma);

            parts = Split(text, char.IsWhiteSpace);
            if (parts.Count > 1)
                return new CssValueList(parts.ConvertAll(Parse), ValueSeperator.Space);

            var open = text.IndexOf('(');
            if (open > 0 && text.EndsWith(")") && text[0] != '"' && text[0] != '\'')
                return new CssFunction(text.Substring(0, open).Trim(), text.Substring(open + 1, text.Length - open - 2).Trim());

            return new CssString(text);
        }

        /// <summary>
        /// Splits at separators outside quotes and brackets, dropping empty parts.
        /// </summary>
        private static List<string> Split(string text, Func<char, bool> isSeparator)
        {
            var parts = new List<string>();
            var sb = new StringBuilder();
            char quote = '\0';
            var depth = 0;

            foreach (var c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                }
                else if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (depth == 0 && isSeparator(c))
                {
                    if (sb.Length > 0) parts.Add(sb.ToString().Trim());
                    sb.Clear();
                    continue;
                }

                sb.Append(c);
            }

            if (sb.Length > 0) parts.Add(sb.ToString().Trim());
            parts.RemoveAll(string.IsNullOrEmpty);
            return parts;
        }
    }

    public sealed class CssString : CssValue
    {
        public CssString(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override NodeKind Kind => NodeKind.String;

        public override string ToString() => Text;
    }

    public sealed class CssFunction : CssValue
    {
        public CssFunction(string name, string arguments)
        {
            Name = name;
            Arguments = arguments;
        }

        public string Name { get; }

        public string Arguments { get; }

        public override NodeKind Kind => NodeKind.Function;

        public override string ToString() => $"{Name}({Arguments})";
    }

    public sealed class CssValueList : CssValue
    {
        private readonly List<CssValue> _items;

        public CssValueList(List<CssValue> items, ValueSeperator seperator)
        {
            _items = items;
            Seperator = seperator;
        }

        public ValueSeperator Seperator { get; }

        public int Count => _items.Count;

        public CssValue this[int index] => _items[index];

        public override NodeKind Kind => NodeKind.ValueList;

        public override string ToString() => string.Join(Seperator == ValueSeperator.Comma ? ", " : " ", _items);
    }
}
