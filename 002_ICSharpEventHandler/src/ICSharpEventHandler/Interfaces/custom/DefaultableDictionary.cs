/*
 * Wraps a caller's dictionary so that reads never throw for a missing key. The dictionary is kept
 * by reference, so writes through Add land in the caller's own object.
 */
using System.Collections.Generic;

namespace ICSharpEventHandler.Interfaces.custom
{
    /// <summary>
    /// Dictionary wrapper whose lookups of absent keys return the default value instead of throwing.
    /// </summary>
    public class DefaultableDictionary<TKey, TValue>
    {
        private readonly IDictionary<TKey, TValue> _dictionary;
        private readonly TValue _defaultValue;

        public DefaultableDictionary(IDictionary<TKey, TValue> dictionary, TValue defaultValue)
        {
            _dictionary = dictionary;
            _defaultValue = defaultValue;
        }

        public void Add(TKey key, TValue value)
        {
            _dictionary.Add(key, value);
        }

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                // A missing key yields the value given at construction: built with default 0,
                // looking up an absent key returns 0 and adds nothing.
                return _dictionary.TryGetValue(key, out value) ? value : _defaultValue;
            }
        }
    }
}
