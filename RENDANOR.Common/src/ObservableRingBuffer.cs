/*
 * A bounded FIFO collection for UI binding: items sit in a Queue, and once Count reaches Capacity
 * each Add drops the oldest item before appending. Every change raises CollectionChanged and
 * PropertyChanged for Count and the indexer, so bound views follow along. Additions are reported
 * as single-item events, while trimming and clearing are reported as Reset. Items cannot be
 * removed one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;

namespace RENDANOR.Common
{
    public class ObservableRingBuffer<T> : INotifyPropertyChanged, ICollection<T>, INotifyCollectionChanged where T : class
    {
        private const string CountProperty = "Count";
        private const string IndexerProperty = "Item[]";

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly Queue<T> queue;
        /// <summary>
        /// Upper bound on queue.Count, always positive; AddToRingBuffer checks it before each
        /// enqueue.
        /// </summary>
        private int capacity;

        public int Count
        {
            get
            {
                return queue.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Maximum number of items; lowering it drops the oldest items at once.
        /// </summary>
        public int Capacity
        {
            get { return capacity; }
            set
            {
                if (value <= 0)
                    throw new ArgumentException("Must be greater than zero", "value");

                capacity = value;
                if (queue.Count > capacity)
                {
                    // Raising the capacity keeps every item; lowering it dequeues from the front
                    // so the newest survive: capacity 2 over A,B,C leaves B,C.
                    while (queue.Count > capacity)
                        queue.Dequeue();

                    OnPropertyChanged(CountProperty);
                    OnPropertyChanged(IndexerProperty);
                    OnCollectionReset();
                }
            }
        }
        public ObservableRingBuffer(int capacity)
        {
            if (capacity <= 0)
                throw new ArgumentException("Must be greater than zero", "capacity");

            this.capacity = capacity;
            // The constructor argument sizes the queue's initial storage; the limit itself is
            // enforced through capacity.
            this.queue = new Queue<T>(capacity);
        }
        

        public void Add(T item)
        {
            var removedItem = AddToRingBuffer(item);
           
            OnPropertyChanged(IndexerProperty);

            // A full buffer drops one item per add, so Count is unchanged and the removal at index
            // 0 is announced instead of a Count change.
            if (removedItem != null)
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, removedItem, 0);
            else
                OnPropertyChanged(CountProperty);
 
            // The new item is always last: with capacity 3 holding A,B,C, Add(D) reports Remove(A,
            // 0) and then Add(D, 2).
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item, queue.Count - 1);
        }

        public void Clear()
        {
            queue.Clear();
            OnPropertyChanged(CountProperty);
            OnPropertyChanged(IndexerProperty);
            OnCollectionReset();
        }


        public bool Contains(T item)
        {
            return queue.Contains(item);
        }


        public void CopyTo(T[] array, int arrayIndex)
        {
            queue.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return queue.GetEnumerator();
        }

        public bool Remove(T item)
        {
            // Items leave only through Add or a lowered Capacity, so removing a chosen item is
            // refused.
            throw new NotSupportedException("This class does not support removing items.");
        }


        private T AddToRingBuffer(T item)
        {
            T oldItem = null;

            // Returns null when nothing was dropped, which is why T is limited to reference types.
            if (queue.Count == capacity)
                oldItem = queue.Dequeue();

            queue.Enqueue(item);
            return oldItem;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }
        private void OnCollectionReset()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var eh = PropertyChanged;
            if (eh != null)
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
