/*
 * Dictionary reads that return a fallback value instead of throwing when the key is absent.
 */
using System.Collections.Generic;

namespace PluginImportacaoPeldavik.Extender
{
    public static class DictionaryExtender
    {
        /// <summary>
        /// Limited to reference types so that the missing-key fallback can be null.
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
            where TValue : class
        {
            return dict.GetValue(key, null);
        }

        public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue def)
        {
            TValue obj;
            return dict.TryGetValue(key, out obj) ? obj : def;
        }
    }
}
