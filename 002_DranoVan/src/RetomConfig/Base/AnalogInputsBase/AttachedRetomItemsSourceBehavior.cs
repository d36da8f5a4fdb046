/*
 * An attached property that binds an ItemsControl to a virtual channel group and fills its
 * ItemsSource by passing the group through a shared converter. When the property changes, the
 * callback records the group and control pair in the static dictionary. It then hooks change
 * notifications on the group and on each channel in it, and builds the first items. A later change
 * to the group itself rebuilds only that group's control, while a change inside any channel
 * rebuilds every registered control. All state is static, so every control using the property
 * shares it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Extensions;
using RetDriver.Info.ViewModel;
using DranoVan.Debug;
using DranoVan.RetomConfig.Converters.AnalogInputsConverters;
using DranoVan.RetomConfig.Converters.AnalogOutputsConverters;
using DranoVan.Windows.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using RetDriver.Info.Enums;
using UserControl = System.Windows.Controls.UserControl;

namespace DranoVan.RetomConfig.Base.AnalogInputsBase
{
    class AttachedRetomItemsSourceBehavior : DependencyObject
    {
        /// <summary>
        /// Shared by all controls. The static constructor creates it before registering the
        /// property, so the change callback always has it.
        /// </summary>
        private static readonly VirtualChanelsToRetomListConverter _converter = null;
        /// <summary>
        /// Static: it holds every registered group and its control, and the control most recently
        /// registered for a group receives its updates.
        /// </summary>
        private static readonly Dictionary<IAnalogInfo, ItemsControl> _dictionary = new Dictionary<IAnalogInfo, ItemsControl>();

        public static readonly DependencyProperty AttachedVirtualGroupProperty;

        public static void SetVirtualGroup(DependencyObject obj, object value)
        {
            obj.SetValue(AttachedVirtualGroupProperty, value);
        }

        public static IAnalogInfo GetVirtualGroup(DependencyObject obj)
        {
            return (IAnalogInfo)obj.GetValue(AttachedVirtualGroupProperty);
        }

        static AttachedRetomItemsSourceBehavior()
        {
            _converter = new VirtualChanelsToRetomListConverter();
            if (AttachedVirtualGroupProperty == null)
            {
                AttachedVirtualGroupProperty = DependencyProperty.RegisterAttached("VirtualGroup", typeof(IAnalogInfo), typeof(AttachedRetomItemsSourceBehavior),
                    new UIPropertyMetadata(null, OnAttachedVirtualGroupPropertyChanged));
            }
        }

        private static void OnAttachedVirtualGroupPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl groupingItems = dependencyObject as ItemsControl;
            // Only ItemsControl targets are handled; setting the property on any other element is
            // ignored.
            if (groupingItems == null) return;

            IEnumerable<IAnalogInfo> groups = e.NewValue as IEnumerable<IAnalogInfo>;
            // The group must also enumerate its channels as IAnalogInfo. A group that does not is
            // ignored, and the control's items stay as they were.
            if (groups == null) return;

            // The property is registered as IAnalogInfo, so this cast succeeds for any value that
            // gets here.
            IAnalogInfo group = (IAnalogInfo)groups;

            IAnalogInfo oldGroup = e.OldValue as IAnalogInfo;
            // The old entry is removed only if it still points to this control. This way a group
            // that was since registered for another control keeps that newer control.
            if (oldGroup != null && _dictionary.ContainsKey(oldGroup) && _dictionary[oldGroup] == groupingItems)
                _dictionary.Remove(oldGroup);

            if (group != null)
                _dictionary[group] = groupingItems;

            // Handlers are attached only when the group raises collection changes; otherwise the
            // control is filled once and not refreshed by this class.
            if (groups is INotifyCollectionChanged)
            {
                (groups as INotifyCollectionChanged).CollectionChanged += GroupCollectionChange_CollectionChanged;

                foreach (var item in groups)
                {
                    if (item is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)item).CollectionChanged += VirtualChanel_CollectionChanged;
                }
            }

            groupingItems.ItemsSource = (IEnumerable)_converter.Convert(groups,
                typeof(Tuple<Retom, IList<IAnalogInfo>>), null, System.Globalization.CultureInfo.CurrentCulture);
        }

        private static void VirtualChanel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender does not narrow the refresh. A change in one channel rebuilds the items
            // of every registered group, because nothing here maps a channel back to its group.
            foreach (var item in _dictionary)
                item.Value.ItemsSource =
                    (IEnumerable)_converter.Convert(item.Key, typeof(Tuple<Retom, IList<IAnalogInfo>>), null, System.Globalization.CultureInfo.CurrentCulture);
        }

        private static void GroupCollectionChange_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps channel subscriptions in step with the group: added channels are hooked and
            // removed ones unhooked. Other actions, such as Reset or Replace, leave the
            // subscriptions unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        if (item is INotifyCollectionChanged)
                            ((INotifyCollectionChanged)item).CollectionChanged += VirtualChanel_CollectionChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        if (item is INotifyCollectionChanged)
                            ((INotifyCollectionChanged)item).CollectionChanged -= VirtualChanel_CollectionChanged;
                    }
                    break;
            }

            IAnalogInfo group = sender as IAnalogInfo;

            // Only a registered group's control is rebuilt; a change from an unregistered sender
            // only updates subscriptions.
            if (group != null && _dictionary.Keys.Contains(group))
            {
                ItemsControl groupingItems = _dictionary[group];

                if (groupingItems != null)
                    groupingItems.ItemsSource = (IEnumerable)_converter.Convert(group,
                        typeof(Tuple<Retom, IList<IAnalogInfo>>), null, System.Globalization.CultureInfo.CurrentCulture);
            }
        }
    }
}
