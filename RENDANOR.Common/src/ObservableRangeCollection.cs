using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RENDANOR.Common
{
	public class ObservableRangeCollection<T> : ObservableCollection<T>
	{
		/// <summary>
		/// Initializes a new instance of the System.Collections.ObjectModel.ObservableCollection(Of T) class.
		/// </summary>
		public ObservableRangeCollection() : base() { }
		public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }

		/// <summary>
		/// Adds the elements of the specified collection to the end of the ObservableCollection(Of T).
		/// </summary>
		public void AddRange(IEnumerable<T> collection)
		{
			if (collection == null)
				throw new System.ArgumentNullException("collection");

			foreach (var i in collection) Items.Add(i);
			OnRangeChanged();
		}

		/// <summary>
		/// Inserts the elements of the specified collection at the given index of the ObservableCollection(Of T).
		/// </summary>
		public void AddRange(int startIndex, IEnumerable<T> collection)
		{
			if (collection == null)
				throw new System.ArgumentNullException("collection");

			foreach (var i in collection.Reverse()) this.Items.Insert(startIndex, i);
			OnRangeChanged();
		}

		/// <summary>
		/// Removes the elements of the specified collection from the ObservableCollection(Of T).
		/// </summary>
		public void RemoveRange(IEnumerable<T> collection)
		{
			if (collection == null)
				throw new System.ArgumentNullException("collection");

			foreach (var i in collection) this.Items.Remove(i);
			OnRangeChanged();
		}

		/// <summary>
		/// Replaces all elements with the given item.
		/// </summary>
		public void Replace(T item)
		{
			ReplaceRange(new T[] { item });
		}

		/// <summary>
		/// Replaces all elements with the elements of the specified collection.
		/// </summary>
		public void ReplaceRange(IEnumerable<T> collection)
		{
			if (collection == null)
				throw new System.ArgumentNullException("collection");

			Items.Clear();
			foreach (var i in collection) this.Items.Add(i);
			OnRangeChanged();
		}

		/// <summary>
		/// Tells bound views that the count, the items and the whole list changed: WPF's views take no
		/// multi-item Add or Remove events.
		/// </summary>
		private void OnRangeChanged()
		{
			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
