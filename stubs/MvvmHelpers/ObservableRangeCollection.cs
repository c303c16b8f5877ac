// Stand-in for MvvmHelpers' ObservableRangeCollection: an ObservableCollection that adds or replaces many items with one notification.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MvvmHelpers
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        // Adds the items with one Add notification for them all.
        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction mode = NotifyCollectionChangedAction.Add)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            CheckReentrancy();

            var startIndex = Count;
            var added = collection.ToList();
            foreach (var item in added)
                Items.Add(item);

            if (added.Count == 0)
                return;

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex));
        }

        // Clears the collection and fills it with the items, raising one Reset notification.
        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            CheckReentrancy();

            var items = collection.ToList();
            Items.Clear();
            foreach (var item in items)
                Items.Add(item);

            RaiseReset();
        }

        void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
