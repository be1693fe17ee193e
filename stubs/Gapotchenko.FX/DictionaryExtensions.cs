// A small replacement for the Gapotchenko.FX library, written from the project's calls: GetOrAdd() of a dictionary
// returns the value of a key, adding the one the factory makes when the key is missing.
using System;
using System.Collections.Generic;

namespace Gapotchenko.FX.Linq
{
    public static class DictionaryExtensions
    {
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            if (!dictionary.TryGetValue(key, out var value))
                dictionary[key] = value = valueFactory(key);
            return value;
        }
    }
}
