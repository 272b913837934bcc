using System;
using System.ComponentModel;

namespace RENDANOR.Common
{
    /// <summary>
    /// A simple view model implementing <see cref="ISelectable"/>.
    /// </summary>
    public class SelectableItem : ISelectable, INotifyPropertyChanged
    {
        #region Implementation of ISelectable

        /// <summary>
        /// Gets or sets wether this items is selected.
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Gets or sets wether this items is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Setting the current value raises no events.
                if (value == isSelected)
                    return;

                isSelected = value;
                OnSelectionChanged();
            }
        }

        #endregion // Implementation of ISelectable

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when <see cref="IsSelected"/> has been changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        #endregion // Implementation of INotifyPropertyChanged

        #region Auxiliary methods

        /// <summary>
        /// Raises the <see cref="SelectionChanged"/> event.
        /// </summary>
        private void OnSelectionChanged()
        {
            // Handlers are copied first so an unsubscribe between check and call cannot leave a
            // null. SelectionChanged fires before PropertyChanged.
            var eh = SelectionChanged;
            if (eh != null)
                eh(this, EventArgs.Empty);
            var e = PropertyChanged;
            if (e != null)
                e(this, new PropertyChangedEventArgs("IsSelected"));
        }

        #endregion // Auxiliary methods
    }

    /// <summary>
    /// A simple view model representing a selectable item of type <typeparamref name="T"/>.
    /// </summary>
    public class SelectableItem<T> : SelectableItem, ISelectable<T>
    {
        /// <summary>
        /// The selected item instance.
        /// </summary>
        public T Item { get; private set; }

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableItem{T}"/> class.
        /// </summary>
        /// <param name="item">The item instance.</param>
        public SelectableItem(T item) : this(item, false) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableItem{T}"/> class.
        /// </summary>
        /// <param name="item">The item instance.</param>
        /// <param name="selected">
        /// A boolean value indicating wether the intem is selected or not.
        /// </param>
        public SelectableItem(T item, bool selected)
        {
            // No handler can be attached yet, so setting IsSelected here raises nothing. Item is
            // fixed after construction.
            IsSelected = selected;
            Item = item;
        }

        #endregion // Construction
    }


}
