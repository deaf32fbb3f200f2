using AngleSharp.Css.Dom;
using AngleSharp.Dom;
using Carbon.Css;
using LanroLia.Common.Localization.Converters.Models;

namespace LanroLia.Common.Localization.Converters
{
    public sealed partial class Html2XmlConverter
    {
        /// <summary>
        /// Reads font-family and color of the element, from its own style attribute when
        /// <paramref name="declared"/> is set, else from the style computed for the document.
        /// Returns true when a font-family was found.
        /// </summary>
        private bool TryReadStyle(IElement elem, TextFormatting tf, bool declared)
        {
            var style = declared ? elem.GetStyle() : _currDoc.DefaultView.GetComputedStyle(elem);

            var color = style?.GetPropertyValue("color");
            if (tf.TextColor == null && !string.IsNullOrEmpty(color))
            {
                tf.TextColor = GetColor(CssValue.Parse(color));
            }

            var fontFamily = style?.GetPropertyValue("font-family");
            if (string.IsNullOrEmpty(fontFamily))
                return false;

            tf.FontName = GetFontName(CssValue.Parse(fontFamily));
            return true;
        }
    }
}
