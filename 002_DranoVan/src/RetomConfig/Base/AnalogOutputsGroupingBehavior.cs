/*
 * Keeps a ComboBox's items and selection in step with two properties set on the behavior:
 * ItemsSource, a list of (enum, Retom) pairs, and Selected, an enum value. When the behavior
 * attaches or ItemsSource changes, SetItemsSource copies the list into the ComboBox and selects
 * the pair whose Item1 equals Selected, falling back to the first pair. When Selected changes, the
 * matching pair is selected with no fallback. Both change callbacks act only when the changed
 * object is the behavior itself, and only once a ComboBox is attached.
 */
using RetDriver.Info;
using RetDriver.Info.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace DranoVan.RetomConfig.Base
{
    public   class AnalogOutputsGroupingBehavior : Behavior<ComboBox>
    {
        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty SelectedProperty;

        /// <summary>
        /// Registers both properties on first use of the type: ItemsSource defaults to null and
        /// Selected defaults to TransferTrip, each with a change callback.
        /// </summary>
        static AnalogOutputsGroupingBehavior()
        {
            if (ItemsSourceProperty == null)
            {
                ItemsSourceProperty =
                    DependencyProperty.RegisterAttached("ItemsSource",
                    typeof(IEnumerable<Tuple<DefaultVirtualOutputConfigEnum, Retom>>),
                    typeof(AnalogOutputsGroupingBehavior), new UIPropertyMetadata(null, OnItemsSourcePropertyChanged));
            }
            if (SelectedProperty == null)
            {
                SelectedProperty =
                    DependencyProperty.RegisterAttached("Selected",
                    typeof(DefaultVirtualOutputConfigEnum),
                    typeof(AnalogOutputsGroupingBehavior), new UIPropertyMetadata(DefaultVirtualOutputConfigEnum.TransferTrip, OnSelectedPropertyChanged));
            }
        }

        public static void SetItemsSource(DependencyObject obj, object value)
        {
            obj.SetValue(ItemsSourceProperty, value);
        }
        public static IEnumerable<Tuple<DefaultVirtualOutputConfigEnum, Retom>> GetItemsSource(DependencyObject obj)
        {
            return ((IEnumerable<Tuple<DefaultVirtualOutputConfigEnum, Retom>>)obj.GetValue(ItemsSourceProperty));
        }
        public static void SetSelected(DependencyObject obj, object value)
        {
            obj.SetValue(SelectedProperty, value);
        }
        public static DefaultVirtualOutputConfigEnum GetSelected(DependencyObject obj)
        {
            return ((DefaultVirtualOutputConfigEnum)obj.GetValue(SelectedProperty));
        }

        /// <summary>
        /// Values bound before attaching reach SetItemsSource while AssociatedObject is still null
        /// and are skipped there, so they are applied again here.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            SetItemsSource();
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var item = dependencyObject as AnalogOutputsGroupingBehavior;
            if (item == null) return;
            item.SetItemsSource();
        }
        /// <summary>
        /// Unlike SetSelected, there is no fallback here: when no pair's Item1 equals the new
        /// value, SelectedItem becomes null.
        /// </summary>
        private static void OnSelectedPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var item = dependencyObject as AnalogOutputsGroupingBehavior;
            if (item == null) return;
            if (item.AssociatedObject != null)
            {
                var list = GetItemsSource(item);
                if (list != null)
                {
                    var selected = GetSelected(item);
                    item.AssociatedObject.SelectedItem = list.FirstOrDefault(x => x.Item1 == selected);
                }
            }
        }
     
        private void SetItemsSource()
        {
            if (AssociatedObject != null)
            {
               var list= GetItemsSource(this);
                if (list != null)
                {
                    AssociatedObject.ItemsSource= list;
                    SetSelected(list);
                }
            }
        }

        /// <summary>
        /// Example: with [(A, r1), (B, r2)], Selected B picks (B, r2); Selected C finds no match,
        /// so (A, r1) is picked; an empty list leaves SelectedItem null.
        /// </summary>
        private void SetSelected(IEnumerable<Tuple<DefaultVirtualOutputConfigEnum, Retom>> list)
        {
           var selected= GetSelected(this);
            AssociatedObject.SelectedItem =  list.FirstOrDefault(x => x.Item1 == selected);
            if (AssociatedObject.SelectedItem == null)
                AssociatedObject.SelectedItem = list.FirstOrDefault();
        }
    }
}
