/*
 * Extends ObservableCollection so a sequence can fill it at construction, and so callers can
 * report that one existing item changed in place by raising a Replace event that names the same
 * item as old and new.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace LANBEREX.IDM.Mobile.Collections.ObjectModel
{
    public class BDObservableCollection<T> : ObservableCollection<T>
    {
        public BDObservableCollection()
            : base() { }

        public BDObservableCollection(IEnumerable<T> items) : this()
        {
            foreach (var item in items)
                Add(item);
        }

        public void ReportItemChange(T item)
        {
            // IndexOf uses the default equality comparer, so with duplicates the index of the
            // first match is reported.
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Replace, item, item, IndexOf(item)
                    ));
        }
    }
}
