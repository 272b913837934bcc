using System.Collections.ObjectModel;
using System.ComponentModel;

namespace RENDANOR.TUI.Shared.Common
{
    /// <summary>
    /// Observable queue holding at most Size items: Enqueue appends, and the oldest items (at the
    /// front) are dropped while the queue is too long. Lowering Size trims at once.
    /// </summary>
    public class FixedSizedQueue<T> : ObservableCollection<T>
    {
        private int size;

        public FixedSizedQueue(int size)
        {
            this.size = size;
        }

        public int Size
        {
            get => size;
            set
            {
                if (size == value) return;
                size = value;
                Trim();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Size)));
            }
        }

        public void Enqueue(T item)
        {
            Add(item);
            Trim();
        }

        private void Trim()
        {
            while (Count > 0 && Count > size)
            {
                RemoveAt(0);
            }
        }
    }
}
