namespace LanroLia.Utils;

/// <summary>
/// String helpers.
/// </summary>
public static class StringUtil
{
    /// <summary>
    /// Joins the values that are not null or empty with the separator, e.g. ("a", null, "b") with
    /// ", " gives "a, b"; a null sequence gives an empty string.
    /// </summary>
    public static string JoinFilter(string separator, IEnumerable<string> values)
    {
        return values == null ? string.Empty : string.Join(separator, values.Where(v => !string.IsNullOrEmpty(v)));
    }

    /// <summary>
    /// Joins the values' text kept by the filter (not null or empty when no filter is given).
    /// </summary>
    public static string JoinFilter<T>(string separator, IEnumerable<T> values, Func<string, bool> filter = null)
    {
        return values == null ? string.Empty : string.Join(separator, values.Select(v => v?.ToString()).Where(filter ?? (v => !string.IsNullOrEmpty(v))));
    }
}
