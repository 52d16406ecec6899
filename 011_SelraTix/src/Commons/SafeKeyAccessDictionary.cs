using System.Collections.Generic;

namespace SelraTix.Commons
{
    /// <summary>
    /// Dictionary whose indexer gives the default value for a missing or null key instead of throwing.
    /// </summary>
    public class SafeKeyAccessDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDictionary<TKey, TValue>
    {
        public SafeKeyAccessDictionary()
        {
        }

        public SafeKeyAccessDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }

        public new TValue this[TKey key]
        {
            get { return key != null && TryGetValue(key, out var value) ? value : default; }
            set { base[key] = value; }
        }
    }
}
