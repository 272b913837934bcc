/*
 * A pair collection indexed by each pair's Key, so items can be read as collection[key]; adding a
 * second pair with an equal key throws ArgumentException.
 */
using System;
using System.Collections.ObjectModel;

namespace RENDANOR.TUI.Models
{
    [Serializable]
    public class KeyValuePairKeyedCollection<TKey, TValue> : KeyedCollection<TKey, KeyValuePairSerializable<TKey, TValue>>
    {
       
        protected override TKey GetKeyForItem(KeyValuePairSerializable<TKey, TValue> item)
        {
            return item.Key;
        }

        public void Add(TKey key, TValue value)
        {
            Add(new KeyValuePairSerializable<TKey, TValue>(key, value));
        }

    }

}
