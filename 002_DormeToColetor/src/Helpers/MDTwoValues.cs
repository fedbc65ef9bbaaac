using System.Collections.Generic;

namespace DormeTo.Coletor.Helpers
{
    /// <summary>
    /// A dictionary that keeps two values per key.
    /// </summary>
    public class MDTwoValues<TKey, TValue1, TValue2>
    {
        private readonly Dictionary<TKey, KeyValuePair<TValue1, TValue2>> _values = new Dictionary<TKey, KeyValuePair<TValue1, TValue2>>();

        public IEnumerable<TKey> Keys => _values.Keys;

        public TValue1 GetValue1(TKey key) => _values[key].Key;

        public TValue2 GetValue2(TKey key) => _values[key].Value;
    }
}
