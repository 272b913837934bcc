/*
 * Ordered lists of serializable key/value pairs: a writable one with an Add(key, value) shortcut,
 * and a read-only wrapper over an existing list. Neither checks keys, so duplicate keys are kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RENDANOR.TUI.Models
{
    [Serializable]
    public class KeyValuePairCollection<TKey, TValue> : Collection<KeyValuePairSerializable<TKey, TValue>>
    {
        public void Add(TKey key, TValue value)
        {
            Add(new KeyValuePairSerializable<TKey, TValue>(key, value));
        }
    }


    [Serializable]
    public class ReadOnlyKeyValuePairCollection<TKey, TValue> : ReadOnlyCollection<KeyValuePairSerializable<TKey, TValue>>
    {
        public ReadOnlyKeyValuePairCollection(IList<KeyValuePairSerializable<TKey, TValue>> list) : base(list) { }
    }

}
