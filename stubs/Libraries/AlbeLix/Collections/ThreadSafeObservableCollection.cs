// Stand-in for AlbeLix.Collections.ThreadSafeObservableCollection (the maker's library, not
// available): an ObservableCollection whose changes are locked and whose enumeration is a snapshot.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AlbeLix.Collections
{
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>, IEnumerable<T>
    {
        private readonly object _lock = new object();

        protected override void InsertItem(int index, T item)
        {
            lock (_lock) base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            lock (_lock) base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            lock (_lock) base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            lock (_lock) base.ClearItems();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            lock (_lock) return Items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<T>)this).GetEnumerator();
        }
    }
}
