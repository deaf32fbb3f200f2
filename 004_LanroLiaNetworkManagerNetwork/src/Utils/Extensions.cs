using System.Collections.Generic;
using System.IO;

namespace LanroLia.NetworkManager.Network.Utils
{
    /// <summary>
    /// Extension methods for the usefulness of the project.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Splits a string into substrings by new line symbols.
        /// </summary>
        /// <param name="s">The raw string.</param>
        public static List<string> SplitLines(this string s)
        {
            var reader = new StringReader(s);
            var lines = new List<string>();
            string templine = null;
            do
            {
                // Line breaks are handled as TextReader.ReadLine treats them. An empty string
                // yields no lines, and a trailing newline adds no empty entry.
                templine = reader.ReadLine();
                if (templine != null)
                {
                    lines.Add(templine);
                }
            }
            while (templine != null);

            return lines;
        }
    }
}
