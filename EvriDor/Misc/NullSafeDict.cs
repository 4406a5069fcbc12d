using System.Collections.Generic;

namespace EvriDor
{
    /// <summary>
    /// A dictionary that reads a missing key as the default value (null for references) and whose
    /// indexer adds or overwrites. Entries enumerate in the order they were first added.
    /// </summary>
    public class NullSafeDict<K, V> : Dictionary<K, V>
    {
        public new V this[K key]
        {
            get
            {
                V val;
                return TryGetValue(key, out val) ? val : default(V);
            }
            set
            {
                base[key] = value;
            }
        }

        /// <summary>
        /// Copies the entries of a dictionary; a null dictionary gives an empty one.
        /// </summary>
        public static NullSafeDict<K, V> FromDictionary(IDictionary<K, V> dict)
        {
            var nsd = new NullSafeDict<K, V>();
            if (dict != null)
            {
                foreach (var kv in dict)
                {
                    nsd[kv.Key] = kv.Value;
                }
            }
            return nsd;
        }
    }
}
