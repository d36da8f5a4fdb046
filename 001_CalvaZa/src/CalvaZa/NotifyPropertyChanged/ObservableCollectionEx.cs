using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CalvaZa.NotifyPropertyChanged
{
    /// <summary>
    /// An observable collection whose changes can be made in one batch that raises a single Reset.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        private int _suspendCount = 0;

        public ObservableCollectionEx() { }

        public ObservableCollectionEx(IEnumerable<T> collection) : base(collection) { }

        /// <summary>
        /// Runs the changes with notifications held, then raises one Reset.
        /// </summary>
        public void ChangeCollection(Action action)
        {
            _suspendCount++;
            try
            {
                action();
            }
            finally
            {
                _suspendCount--;
            }
            if (_suspendCount == 0)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            ChangeCollection(() =>
            {
                foreach (T item in items)
                    Add(item);
            });
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_suspendCount == 0)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_suspendCount == 0)
                base.OnPropertyChanged(e);
        }
    }
}
