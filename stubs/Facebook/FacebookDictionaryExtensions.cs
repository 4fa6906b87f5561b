// Stand-in for the Facebook SDK (Facebook.Unity): the typed TryGetValue on result dictionaries.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FacebookDictionaryExtensions
    {
        /// <summary>
        /// True when the key is there and its value is a T; value is then that value.
        /// </summary>
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
