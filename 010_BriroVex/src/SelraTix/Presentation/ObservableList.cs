/*
 * An ObservableCollection that changes many items at once and then raises a single Reset instead
 * of one event per item. Each bulk method edits the underlying Items list directly, which raises
 * nothing, and finishes by announcing Count, the indexer and a Reset so bound views rebuild. Every
 * instance registers with WPF collection synchronization so bindings can follow changes made on
 * other threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using SelraTix.Commons;

namespace SelraTix.Presentation
{
    public class ObservableList<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Count and Item[] are the property names WPF bindings watch for size and indexer changes.
        /// </summary>
        private const string CountString = "Count";
        private const string IndexerName = "Item[]";

        /// <summary>
        /// Used only when the caller passes no lock of its own; the bulk changes hold it.
        /// </summary>
        private readonly object _syncLock = new object();

        /// <summary>
        /// WPF bindings take the registered lock when they read the collection; passing
        /// syncLockFromOutside lets callers hold that same lock while changing it.
        /// </summary>
        public ObservableList(object syncLockFromOutside = null)
        {
            if (syncLockFromOutside != null)
            {
                BindingOperations.EnableCollectionSynchronization(this, syncLockFromOutside);
            }
            else
            {
                BindingOperations.EnableCollectionSynchronization(this, _syncLock);
            }
        }

        public ObservableList(IEnumerable<T> enumerable, object syncLockFromOutside = null)
            : base(enumerable)
        {
            if (syncLockFromOutside != null)
            {
                BindingOperations.EnableCollectionSynchronization(this, syncLockFromOutside);
            }
            else
            {
                BindingOperations.EnableCollectionSynchronization(this, _syncLock);
            }
        }

        public void AddRange(IEnumerable<T> range)
        {
            lock (_syncLock)
            {
                foreach (var item in range)
                {
                    Items.Add(item);
                }

                OnPropertyChanged(new PropertyChangedEventArgs(CountString));
                OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void RemoveRange(IEnumerable<T> range)
        {
            lock (_syncLock)
            {
                // Items.Remove drops only the first equal entry and skips items not present; the
                // notifications are raised even if nothing was removed.
                foreach (var item in range)
                {
                    Items.Remove(item);
                }

                OnPropertyChanged(new PropertyChangedEventArgs(CountString));
                OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void Reset(IEnumerable<T> range)
        {
            lock (_syncLock)
            {
                Items.Clear();

                foreach (var item in range)
                {
                    Items.Add(item);
                }

                OnPropertyChanged(new PropertyChangedEventArgs(CountString));
                OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Raises the three notifications without touching the list, so views rebuild from its
        /// current contents.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Sort(Comparison<T> comparison)
        {
            lock (_syncLock)
            {
                // List.Sort is unstable, so equal items may swap; the sorted copy replaces the
                // contents, with no move event per item.
                var sortedItems = Items.ToList();

                sortedItems.Sort(comparison);

                Items.Clear();

                foreach (var item in sortedItems)
                {
                    Items.Add(item);
                }

                OnPropertyChanged(new PropertyChangedEventArgs(CountString));
                OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
