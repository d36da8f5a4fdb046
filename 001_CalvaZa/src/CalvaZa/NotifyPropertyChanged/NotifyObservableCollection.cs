/*
 * Re-raises property changes of the items as the collection's own PropertyChanged, attaching the
 * changed item through NotifyObservableChangedEventArgs. The OnCollectionChanged override attaches
 * and detaches item handlers as items arrive and leave. The data constructor subscribes the
 * initial items itself. ClearItems detaches every item and sets the suppression flag so that the
 * override drops notifications while the base clears. It then raises one Remove event that lists
 * the old items. Empty() hands out one lazily created empty instance per element type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CalvaZa.Tools.Linq;

namespace CalvaZa.NotifyPropertyChanged
{
    /// <summary>
    /// Carries the item whose property changed along with that property's name.
    /// </summary>
    public class NotifyObservableChangedEventArgs:PropertyChangedEventArgs
    {
        public virtual object ItemChanged { get; private set; }

        public NotifyObservableChangedEventArgs(string propertyName, object item) : base(propertyName)
        {
            this.ItemChanged = item;
        }
    }

    /// <summary>
    /// Коллекция, уведомляющая о событии PropertyChanged своих элементов.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class NotifyObservableCollection<T> : ObservableCollectionEx<T> where T : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only while ClearItems runs. While it is true, the override below neither changes
        /// subscriptions nor forwards the event.
        /// </summary>
        private bool _SuppressCollectionChanged = false;

        public NotifyObservableCollection() { }

        public NotifyObservableCollection(IEnumerable<T> data) : base(data)
        {
            // OfType skips null entries, so only the non-null items of data get a handler.
            data.OfType<INotifyPropertyChanged>().ForEach(item => item.PropertyChanged += ItemsCollection_PropertyChanged);
        }

        protected override void ClearItems()
        {
            // With nothing to clear, no event is raised at all.
            if(this.Count == 0) return;
            foreach(var item in this.Items)
            {
                item.PropertyChanged -= this.ItemsCollection_PropertyChanged;
            }
            // The items are copied before the base clears the list, because the Remove event must
            // still list them afterwards.
            var items = new List<T>(this.Items);
            _SuppressCollectionChanged = true;
            try
            {
                base.ClearItems();
                // Calling base.OnCollectionChanged bypasses this class's override, so this event
                // is raised even though the flag is set.
                base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new ReadOnlyCollection<T>(items)));
            }
            finally
            {
                // The flag is reset in finally, so a throwing clear or handler cannot leave the
                // collection dropping every later notification.
                _SuppressCollectionChanged = false;
                items.Clear();
            }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_SuppressCollectionChanged == false)
            {
                // Old items first: a Move or a Replace by the same item lists it in both.
                if(e.OldItems != null)
                {
                    foreach(var item in e.OldItems)
                    {
                        ((T)item).PropertyChanged -= ItemsCollection_PropertyChanged;
                    }
                }
                if(e.NewItems != null)
                {
                    // Each new item is unsubscribed before it is subscribed, so an item that
                    // already had the handler still ends up with exactly one.
                    foreach(var item in e.NewItems)
                    {
                        ((T)item).PropertyChanged -= ItemsCollection_PropertyChanged;
                        ((T)item).PropertyChanged += ItemsCollection_PropertyChanged;
                    }
                }
                base.OnCollectionChanged(e);
            }
        }

        void ItemsCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // sender is the item that changed. Its property name is kept, the item is attached,
            // and the result is raised as this collection's PropertyChanged.
            OnPropertyChanged(new NotifyObservableChangedEventArgs(e.PropertyName, sender));
        }

        /// <summary>
        /// One instance per closed type T is created on the first call and returned to every later
        /// caller, so items added to it are seen by all of them.
        /// </summary>
        public static NotifyObservableCollection<T> Empty()
        {
            if (_empty_instance == null) _empty_instance = new NotifyObservableCollection<T>(Enumerable.Empty<T>());
            return _empty_instance;
        }
        private static NotifyObservableCollection<T> _empty_instance = null;
    }
}
