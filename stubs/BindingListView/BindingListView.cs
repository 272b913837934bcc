// Stand-in for Equin.ApplicationFramework.BindingListView: a filterable view over a source list, bindable to a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Equin.ApplicationFramework
{
    /// <summary>
    /// Wraps one item of the source list; the grid row's DataBoundItem.
    /// </summary>
    public class ObjectView<T>
    {
        public ObjectView(T obj)
        {
            Object = obj;
        }

        public T Object { get; private set; }
    }

    /// <summary>
    /// A view of the source list's items that pass the current filter. It follows the source's
    /// ListChanged synchronously and shows the properties of T as its columns.
    /// </summary>
    public class BindingListView<T> : BindingList<ObjectView<T>>, ITypedList
    {
        private readonly IList<T> source;
        private Predicate<T> filter = x => true;

        public BindingListView(IList<T> source)
        {
            this.source = source;
            AllowNew = false;
            AllowEdit = false;
            AllowRemove = false;
            if (source is IBindingList bindingList)
            {
                // a changed property of an item keeps the rows as they are (it may be reported from another thread)
                bindingList.ListChanged += (s, e) =>
                {
                    if (e.ListChangedType != ListChangedType.ItemChanged)
                    {
                        Refresh();
                    }
                };
            }
            Refresh();
        }

        public void ApplyFilter(Predicate<T> predicate)
        {
            filter = predicate ?? (x => true);
            Refresh();
        }

        private void Refresh()
        {
            RaiseListChangedEvents = false;
            ClearItems();
            foreach (T item in source.Where(x => filter(x)))
            {
                Add(new ObjectView<T>(item));
            }
            RaiseListChangedEvents = true;
            ResetBindings();
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            var props = TypeDescriptor.GetProperties(typeof(T)).Cast<PropertyDescriptor>()
                .Where(p => p.IsBrowsable)
                .Select(p => (PropertyDescriptor)new ObjectViewPropertyDescriptor(p))
                .ToArray();
            return new PropertyDescriptorCollection(props);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return typeof(T).Name;
        }

        /// <summary>
        /// Reads a property of the wrapped object through its ObjectView.
        /// </summary>
        private class ObjectViewPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor inner;

            public ObjectViewPropertyDescriptor(PropertyDescriptor inner)
                : base(inner)
            {
                this.inner = inner;
            }

            public override Type ComponentType => typeof(ObjectView<T>);
            public override bool IsReadOnly => inner.IsReadOnly;
            public override Type PropertyType => inner.PropertyType;
            public override bool CanResetValue(object component) => false;
            public override object GetValue(object component) => inner.GetValue(((ObjectView<T>)component).Object);
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) => inner.SetValue(((ObjectView<T>)component).Object, value);
            public override bool ShouldSerializeValue(object component) => false;
        }
    }
}
