using System;
using System.Collections.Generic;

namespace RENDANOR.Common
{
    /// <summary>
    /// Two items are equal when their wrapped Items are equal; IsSelected is ignored.
    /// </summary>
    public class SelectionItemComparer<T> : IEqualityComparer<SelectableItem<T>> 
    {
        public bool Equals(SelectableItem<T> a, SelectableItem<T> b)
        {
            //Check whether the compared objects reference the same data.
            if (ReferenceEquals(a, b))
                return true;

            //Check whether any of the compared objects is null.
            if (a == null || b == null)
                return false;

            //Check whether the values of the variables are equal.
            return a.Item.Equals(b.Item);
        }

        /// <summary>
        /// A null item or a null Item hashes to 0, which keeps the hash consistent with Equals.
        /// </summary>
        public int GetHashCode(SelectableItem<T> item)
        {
            //Check whether the object is null.
            if (item == null)
                return 0;

            //Calculate the hash code for the item.
            return item.Item != null ? item.Item.GetHashCode() : 0;
        }
    }
}
