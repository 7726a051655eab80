/*
 * Keyed table of definitions. Derived classes fill it through AddDefinition, and any caller reads
 * it through the public lookups.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    public class Definitions<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _defs = new Dictionary<TKey, TValue>();

        protected void AddDefinition(TKey key, TValue def)
        {
            // Uses the indexer, so adding a key that already exists overwrites it and the later
            // definition wins.
            _defs[key] = def;
        }


        public bool Contains(TKey key)
        {
            return _defs.ContainsKey(key);
        }

        public IEnumerable<TKey> GetKeys()
        {
            // Returns the dictionary's live key collection, so it reflects definitions added
            // later.
            return _defs.Keys;
        }

        public TValue GetEntry(TKey key)
        {
            // A missing key throws a plain Exception naming the key; call Contains first to avoid
            // it.
            if (!_defs.ContainsKey(key))
                throw new Exception("Key " + key + " not found");

            return _defs[key];
        }

        public IEnumerable<TValue> GetEntries()
        {
            return _defs.Values;
        }
    }
}
