namespace LanroLia.Utils.Extensions;

public static class EnumerableExtensions
{
    /// <summary>
    /// True for a null or an empty sequence.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
    {
        return source == null || !source.Any();
    }
}
