/*
 * Returns the value stored under the key, or the type's default when the key is absent.
 */
namespace LanroLia.Utils
{
    public static class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
        {
            return dict.TryGetValue(key, out TValue value) ? value : default;
        }
    }
}
