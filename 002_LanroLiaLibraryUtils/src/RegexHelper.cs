/*
 * Uses regular expressions to pull GUIDs, numbers, speed units and drive prefixes out of text, and
 * masks passwords. When nothing matches, the extractors return an empty string or 0.
 */
using System.Text.RegularExpressions;

namespace LanroLia.Library.Utils
{
    public static class RegexHelper
    {
        public static string ExtractGUIDFrom(string str)
        {
            // Only lowercase letters match, so an uppercase GUID gives an empty string.
            string regularGUIDpattern = "([a-z0-9]{8}[-][a-z0-9]{4}[-][a-z0-9]{4}[-][a-z0-9]{4}[-][a-z0-9]{12})";
            return Regex.Match(str, regularGUIDpattern).ToString();
        }

        public static ulong ExtractulongFrom(string str)
        {
            ulong ulongValue;

            // Takes the first run of digits, so "disk 42 GB" gives 42. With no digits, or with a
            // run too large for ulong, TryParse fails and the result is 0.
            ulong.TryParse(Regex.Match(str, @"\d+").Value, out ulongValue);
            return ulongValue;
        }

        public static string ExtractSpeedMeasurementFrom(string str)
        {
            // The greedy \w* also takes the word characters before bps, so "10Gbps" gives "10Gbps"
            // and "10 Gbps" gives "Gbps".
            return Regex.Match(str, @"\w*bps\b").Value;
        }

        public static string HidePassword(string str)
        {
            // '.' does not match \n, so line breaks survive and every other character becomes '*'.
            Regex r = new Regex(".");
            return r.Replace(str, "*");
        }

        public static string ExtractDriverLetter(string path)
        {
            // Lazy match up to the first colon, colon included: "C:\dir" gives "C:". Input with no
            // colon gives an empty string.
            return Regex.Match(path, @"(.*?):").Value;
        }
    }
}
