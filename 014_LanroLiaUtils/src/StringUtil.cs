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
}
