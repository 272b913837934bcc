/*
 * A key/value pair value type with public read-write properties, which XmlSerializer needs in
 * order to write and read members. Being a struct, it is copied on assignment, so setting Key or
 * Value on a copy taken from a collection leaves the stored pair unchanged.
 */
using System;
using System.Text;

namespace RENDANOR.TUI.Models
{
    [Serializable()]
    public struct KeyValuePairSerializable<TKey, TValue>
    {
        public KeyValuePairSerializable(TKey key, TValue value)
        {
            this.key = key;
            this.value = value;
        }

        private TKey key;

        public TKey Key
        {
            set
            {
                key = value;
            }
            get
            {
                return key;
            }
        }

        private TValue value;

        public TValue Value
        {
            set
            {
                this.value = value;
            }
            get
            {
                return this.value;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append('[');

            // A null Key or Value is rendered as nothing, so a pair of 1 and null prints as "[1,
            // ]".
            if (Key != null)
            {
                sb.Append(Key.ToString());
            }

            sb.Append(", ");

            if (Value != null)
            {
                sb.Append(Value.ToString());
            }

            sb.Append(']');

            return sb.ToString();
        }

    }

}
