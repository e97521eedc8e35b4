/*
 * Items walks Content lazily on every read, so Count, the indexer, IndexOf, Contains and both
 * CopyTo methods each re-enumerate from the first entry rather than keeping a cached list.
 * Handlers on nested collections follow Content's own change events, so an entry added to or
 * removed from Content later gains or loses its subscription. Every mutating IList member throws
 * NotSupportedException, leaving Content as the only way to change what the view shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Ellemex.Framework.Picker.DataLibrary
{
    /// <summary>
    /// A read-only, flattened view over Content. Each Content entry is either one item or a
    /// collection of items (which may itself be a composite), so enumerating yields the items of
    /// all entries in order. A change to Content or to any observable entry is reported as Reset.
    /// </summary>
    public class ObservableCompositeCollection<T> : IList<T>, IList, INotifyCollectionChanged
    {
        /// <summary>
        /// Entries are typed object so that a single T and a collection of T can stand side by side
        /// in the same list.
        /// </summary>
        private readonly ObservableCollection<object> _content = new ObservableCollection<object>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ObservableCompositeCollection(params object[] entries)
        {
            foreach (object entry in entries)
            {
                _content.Add(entry);
                Subscribe(entry);
            }
            // The handler is attached only after the initial entries are added and subscribed, so
            // construction raises no Reset.
            _content.CollectionChanged += new NotifyCollectionChangedEventHandler(Content_CollectionChanged);
        }

        /// <summary>
        /// The entries: items of type T, or collections of them.
        /// </summary>
        public IList Content
        {
            get { return _content; }
        }

        #region Private methods
        private void Subscribe(object entry)
        {
            INotifyCollectionChanged observable = entry as INotifyCollectionChanged;
            // An entry that is itself a T is shown as one item even when it is observable, so only
            // collection entries are listened to; this matches Items, which tests for T before
            // IEnumerable.
            if (observable != null && !(entry is T))
                observable.CollectionChanged += Entry_CollectionChanged;
        }

        private void Unsubscribe(object entry)
        {
            INotifyCollectionChanged observable = entry as INotifyCollectionChanged;
            if (observable != null && !(entry is T))
                observable.CollectionChanged -= Entry_CollectionChanged;
        }

        private void Content_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace carries both OldItems and NewItems, so the outgoing entry loses its
            // handler and the incoming one gains it before a single Reset is raised.
            if (e.OldItems != null)
                foreach (object entry in e.OldItems)
                    Unsubscribe(entry);
            if (e.NewItems != null)
                foreach (object entry in e.NewItems)
                    Subscribe(entry);
            DoRaiseReset();
        }

        private void Entry_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any action inside a nested entry, even one Add, becomes a Reset, because items after
            // it shift to flattened positions the entry's own event does not describe.
            DoRaiseReset();
        }

        private void DoRaiseReset()
        {
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private IEnumerable<T> Items
        {
            get
            {
                foreach (object entry in _content)
                {
                    // An entry that is neither T nor IEnumerable yields nothing, and items of a
                    // nested collection that are not T are skipped; a nested composite enumerates
                    // its own flattened items, so nesting flattens at every depth.
                    if (entry is T)
                    {
                        yield return (T)entry;
                    }
                    else if (entry is IEnumerable)
                    {
                        foreach (object item in (IEnumerable)entry)
                            if (item is T)
                                yield return (T)item;
                    }
                }
            }
        }
        #endregion

        #region IList<T> Members
        public int IndexOf(T item)
        {
            int index = 0;
            foreach (T candidate in Items)
            {
                // Positions count only yielded items: with Content {a, [b, c], d}, IndexOf(d) is
                // 3; the first match by default equality wins.
                if (EqualityComparer<T>.Default.Equals(candidate, item))
                    return index;
                index++;
            }
            return -1;
        }

        public T this[int index]
        {
            get
            {
                // Walks Items while counting index down: index 2 over a, b, c returns c after two
                // decrements; a negative index or one past the end reaches the throw.
                if (index >= 0)
                {
                    foreach (T item in Items)
                    {
                        if (index == 0)
                            return item;
                        index--;
                    }
                }
                throw new ArgumentOutOfRangeException("index");
            }
            set { throw new NotSupportedException(); }
        }

        public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region ICollection<T> Members
        public int Count
        {
            get
            {
                int count = 0;
                // Enumerates every item on each call, so Count costs as much as a full walk.
                foreach (T item in Items)
                    count++;
                return count;
            }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Contains(T item)
        {
            return IndexOf(item) != -1;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // No length check is made first; the array's own indexing enforces bounds as items are
            // written.
            foreach (T item in Items)
                array[arrayIndex++] = item;
        }

        public void Add(T item)
        {
            throw new NotSupportedException();
        }

        public bool Remove(T item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IEnumerable Members
        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region IList Members
        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object value)
        {
            // A value that is not a T is never found, so the cast cannot fail; null is never T
            // here either, giving false.
            return value is T && Contains((T)value);
        }

        int IList.IndexOf(object value)
        {
            return value is T ? IndexOf((T)value) : -1;
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (T item in Items)
                array.SetValue(item, index++);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            // The Content list serves as the lock object, the one store behind the view.
            get { return _content; }
        }
        #endregion
    }
}
