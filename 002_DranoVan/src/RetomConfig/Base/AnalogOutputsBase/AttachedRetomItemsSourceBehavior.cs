/*
 * Binds an ItemsControl to an analog group through the attached "VirtualGroup" property and fills
 * its ItemsSource with the converter's result for that group. The change callback records the
 * group and control in a static map, subscribes to the group's collection changes and to those of
 * each child that notifies, and converts once straight away. A change inside any child reconverts
 * every mapped group. A change to a group's own list adjusts the child subscriptions and
 * reconverts only that group's control.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.RetomConfig.Converters.AnalogOutputsConverters;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DranoVan.RetomConfig.Base.AnalogOutputsBase
{
    internal class AttachedRetomItemsSourceBehavior :
    DependencyObject
    {
        #region Fields

        /// <summary>
        /// Shared by every control; it is created in the static constructor before the property is
        /// registered.
        /// </summary>
        private static readonly VirtualChanelsToRetomListConverter _converter = null;
        /// <summary>
        /// Static map from group to control; an entry is removed only when its control moves to
        /// another group, so the groups and controls otherwise stay referenced for the lifetime of
        /// the process.
        /// </summary>
        private static readonly Dictionary<IAnalogInfo, ItemsControl> _dictionary =
            new Dictionary<IAnalogInfo, ItemsControl>();

        #endregion

        #region Constructors

        static AttachedRetomItemsSourceBehavior()
        {
            _converter = new VirtualChanelsToRetomListConverter();
            if (AttachedVirtualGroupProperty == null)
            {
                AttachedVirtualGroupProperty =
                DependencyProperty.RegisterAttached(
                    "VirtualGroup", typeof(IAnalogInfo), typeof(AttachedRetomItemsSourceBehavior),
                    new UIPropertyMetadata(null, OnAttachedVirtualGroupPropertyChanged)
                    );
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// The parameter is typed object, but the property is registered as IAnalogInfo, so WPF's
        /// SetValue rejects a value of any other type.
        /// </summary>
        public static void SetVirtualGroup(DependencyObject obj, object value)
        {
            obj.SetValue(AttachedVirtualGroupProperty, value);
        }

        public static IAnalogInfo GetVirtualGroup(DependencyObject obj)
        {
            return (IAnalogInfo)obj.GetValue(AttachedVirtualGroupProperty);
        }

        /// <summary>
        /// Ignores targets that are not ItemsControl and new values that are not an
        /// IEnumerable&lt;IAnalogInfo&gt;. A null new value therefore leaves the old ItemsSource in
        /// place.
        /// </summary>
        private static void OnAttachedVirtualGroupPropertyChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var itemsControl = dependencyObject as ItemsControl;

            if (itemsControl == null)
                return;

            var collection = e.NewValue as IEnumerable<IAnalogInfo>;

            if (collection == null)
                return;

            // Only a value that is both a collection and an IAnalogInfo gets a map entry. A plain
            // collection still gets ItemsSource set once below, but no later event can find it in
            // the map, so it is never refreshed.
            var item = collection as IAnalogInfo;
            var oldItem = e.OldValue as IAnalogInfo;
            if (oldItem != null && _dictionary.ContainsKey(oldItem) && _dictionary[oldItem] == itemsControl)
                _dictionary.Remove(oldItem);

            // The latest control bound to a group takes the slot, and earlier controls for the same
            // group are no longer refreshed by change events.
            if (item != null)
                _dictionary[item] = itemsControl;

            // Change events are wired only when the group itself notifies; children of a
            // non-notifying group are not listened to, even if they notify.
            if (collection is INotifyCollectionChanged)
            {
                (collection as INotifyCollectionChanged).CollectionChanged +=
                    GroupCollectionChange_CollectionChanged;

                foreach (var virtChanel in collection)
                {
                    if (virtChanel is INotifyCollectionChanged)
                        (virtChanel as INotifyCollectionChanged).CollectionChanged +=
                            VirtualChanel_CollectionChanged;
                }
            }

            // The converter is called with the Tuple<Retom, IList<IAnalogInfo>> target type and a
            // null parameter. Its return value is cast to IEnumerable, so a result of another type
            // would throw here.
            itemsControl.ItemsSource = (IEnumerable)_converter.Convert(
                collection, typeof(
                    System.Tuple<Retom, IList<IAnalogInfo>>), null, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The sender is not used, so a change in one child reconverts the ItemsSource of every
        /// control in the map.
        /// </summary>
        private static void VirtualChanel_CollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in _dictionary)
            {
                item.Value.ItemsSource = (IEnumerable)_converter.Convert(
                item.Key, typeof(
                    System.Tuple<Retom, IList<IAnalogInfo>>), null, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Only Add and Remove change child subscriptions; Replace, Move and Reset leave them as
        /// they are. The sender's control is refreshed whatever the action, but only if the sender
        /// is a key in the map.
        /// </summary>
        private static void GroupCollectionChange_CollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        if (item is INotifyCollectionChanged)
                            (item as INotifyCollectionChanged).CollectionChanged +=
                                VirtualChanel_CollectionChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        if (item is INotifyCollectionChanged)
                            (item as INotifyCollectionChanged).CollectionChanged -=
                                VirtualChanel_CollectionChanged;
                    }
                    break;
            }
            var group = sender as IAnalogInfo;
            if (group != null && _dictionary.Keys.Contains(group))
            {
                var itemsControl = _dictionary[group];
                if (itemsControl != null)
                    itemsControl.ItemsSource = (IEnumerable)_converter.Convert(
                        group, typeof(
                            System.Tuple<Retom, IList<IAnalogInfo>>), null, CultureInfo.CurrentCulture);
            }
        }

        #endregion

        #region DependencyProperty

        /// <summary>
        /// Assigned once in the static constructor, which registers it with a null default and
        /// OnAttachedVirtualGroupPropertyChanged as its callback.
        /// </summary>
        public static readonly DependencyProperty AttachedVirtualGroupProperty;

        #endregion
    }
}
