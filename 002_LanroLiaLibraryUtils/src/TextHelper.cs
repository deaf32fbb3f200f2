/*
 * Strips line-break characters from strings. One overload returns the result; the other also
 * writes it back through a ref argument.
 */
using System;
using System.Linq;

namespace LanroLia.Library.Utils
{
    public static class TextHelper
    {
        static readonly char[] NewLineChars = Environment.NewLine.ToArray();

        /// <summary>
        /// Removes every character of Environment.NewLine wherever it occurs. On Windows a lone \r
        /// and a lone \n are both removed; elsewhere only \n is.
        /// </summary>
        public static string RemoveAllRN(string fromString) =>
            new string(fromString.Where(t => !NewLineChars.Contains(t))
                                       .ToArray());

        public static string RemoveAllRN(ref string fromString) => fromString = RemoveAllRN(fromString);
    }
}
