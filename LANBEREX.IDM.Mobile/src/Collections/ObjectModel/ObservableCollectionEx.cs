/*
 * Extends ObservableCollection with bulk edits that change the inner Items list directly, so no
 * per-item events are raised, and then announce the whole change once through Notify.
 * ReplaceContents, Add and both Prepend overloads follow that path under a private lock, and
 * SetItem, First and CollectionItems take the same lock. Inherited members such as Insert or
 * Remove do not take it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace LANBEREX.IDM.Mobile.Collections.ObjectModel
{
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Monitor locks are reentrant, so ReplaceContents can call Add while it already holds this
        /// lock on the same thread.
        /// </summary>
        private object itemLock = new object();

        public ObservableCollectionEx() : base()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> collection) : base(collection)
        {
        }

        public ObservableCollectionEx(List<T> list) : base(list)
        {
        }

        public void SetItem(int index, T item)
        {
                lock (itemLock)
                    base.SetItem(index, item);
        }

        public void ReplaceContents(IEnumerable<T> items)
        {
            if (items == null)
                items = Enumerable.Empty<T>();

                lock (itemLock)
                {
                    this.Items.Clear();
                    Add(items);
                }
        }

        public void Add(IEnumerable<T> items)
        {
                lock (itemLock)
                {
                    // A null or empty sequence adds nothing, yet Notify still raises a Reset.
                    // Count() walks the sequence once, and foreach walks it again.
                    if(items?.Count() > 0 )
                    {
                        foreach (var item in items)
                           this.Items.Add(item);
                    }
                }

            Notify();
        }

        public void Prepend(IEnumerable<T> items)
        {
                lock (itemLock)
                {
                    // The current items are copied first so the new ones can go in front: [c, d]
                    // with [a, b] prepended becomes [a, b, c, d].
                    var existing = new List<T>(this.Items);
                    this.Items.Clear();
                    foreach (var item in items)
                        this.Items.Add(item);

                    foreach (var item in existing)
                        this.Items.Add(item);
                }

            Notify();
        }

        public void Prepend(T item)
        {
                lock (itemLock)
                {
                    var existing = new List<T>(this.Items);
                    this.Items.Clear();
                    this.Items.Add(item);
                    foreach (var i in existing)
                        this.Items.Add(i);
                }

            Notify();
        }

        /// <summary>
        /// Returns default(T) on an empty collection instead of throwing.
        /// </summary>
        public T First()
        {
                lock (itemLock)
                    return this.Items.FirstOrDefault();
        }

        public IList<T> CollectionItems
        {
            get
            {
                    lock (itemLock)
                    {
                       // Returns a copy, so callers can keep iterating after the lock is released.
                       return this.Items == null ? Enumerable.Empty<T>().ToList() : new List<T>(this.Items);
                    }
            }
        }

        private void Notify()
        {
            // Count and the indexer name Item[] tell bindings that values changed, and Reset tells
            // list listeners to reread the whole collection.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
