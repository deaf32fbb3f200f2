/*
 * String extension helpers that cut text out between marker strings; they are used to pick apart
 * script output. Every overload returns an empty string for null or empty input, or when a marker
 * is missing.
 */
using System;

namespace Spdk.Client.Utilities;

public static class Utils
{
    /// <summary>
    /// Searches for left from startIndex, then for right from the end of left, and returns what
    /// lies between. For example, "a[bc]d" with "[" and "]" gives leftIndex 1+1=2, rightIndex 4 and
    /// length 2, which yields "bc".
    /// </summary>
    public static string Substring(this string str, string left, string right, int startIndex,
        StringComparison comparsion = StringComparison.Ordinal)
    {
        if (String.IsNullOrEmpty(str))
            return String.Empty;

        int leftIndex = str.IndexOf(left, startIndex, comparsion);
        if (leftIndex == -1)
            return String.Empty;
        leftIndex += left.Length;

        int rightIndex = str.IndexOf(right, leftIndex, comparsion);
        if (rightIndex == -1)
            return String.Empty;

        int length = rightIndex - leftIndex;
        return str.Substring(leftIndex, length);
    }

    /// <summary>
    /// Returns everything after the first left. For example, "x Error: boom" with "Error:" gives
    /// index 2+6=8, which yields " boom".
    /// </summary>
    public static string Substring(this string str, string left, int startIndex,
        StringComparison comparsion = StringComparison.Ordinal)
    {
        if (String.IsNullOrEmpty(str))
            return String.Empty;

        int leftIndex = str.IndexOf(left, startIndex, comparsion);
        if (leftIndex == -1)
            return String.Empty;
        leftIndex += left.Length;

        int length = str.Length - leftIndex;
        return str.Substring(leftIndex, length);
    }

    
    /// <param name="comparsion">`comparsion` default: StringComparison.Ordinal</param>
    public static string Substring(this string str, string left, StringComparison comparsion = StringComparison.Ordinal)
    {
        return Substring(str, left, 0, comparsion);
    }
    /// <param name="comparsion">`comparsion` default: StringComparison.Ordinal</param>
    public static string Substring(this string str, string left, string right, StringComparison comparsion = StringComparison.Ordinal)
    {
        return Substring(str, left, right, 0, comparsion);
    }
}
