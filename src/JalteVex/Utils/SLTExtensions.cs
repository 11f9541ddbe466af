using System.Collections.Generic;
using System.Linq;

namespace JalteVex.Utils
{
    public static class SLTExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            return collection == null || !collection.Any();
        }

        /// <summary>
        /// The value under key when it is a T, else default(T).
        /// </summary>
        public static T GetValue<T>(this Dictionary<string, object> dictionary, string key)
        {
            object value = dictionary.GetValue(key);
            return value is T ? (T)value : default(T);
        }

        /// <summary>
        /// The value under key, or null when the key is missing.
        /// </summary>
        public static object GetValue(this Dictionary<string, object> dictionary, string key)
        {
            object value;
            return dictionary.TryGetValue(key, out value) ? value : null;
        }
    }
}
