/*
 * Gives a binding target its own ObservableCollection copy of the source collection in values[0]
 * and keeps that copy in step with the source. Convert makes the copy. When the source raises
 * CollectionChanged, Convert also subscribes a handler that replays additions, removals and resets
 * onto the copy.
 */
using RetDriver.Info.Base;
using RetDriver.Info.ViewModel;
using DranoVan.Windows;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace DranoVan.RetomConfig.Converters
{
    internal class AnalogChanelGroupItemConverter : MultiConvertorBase<AnalogChanelGroupItemConverter>
    {
        public override object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The copy is a snapshot taken now, and later changes reach it only through the
            // CollectionChanged handler. values[0] must be an IEnumerable<object>, or the cast
            // throws.
            var list = new System.Collections.ObjectModel.ObservableCollection<object>((IEnumerable<object>)values[0]);
            var value = values[1] as IAnalogInfo;

            // Each Convert call adds another handler, and through its lambda the source keeps a
            // reference to every copy it has produced.
            if (values[0] is System.Collections.Specialized.INotifyCollectionChanged)
                ((System.Collections.Specialized.INotifyCollectionChanged)values[0]).CollectionChanged +=
                    (sender, args) => AnalogChanelGroupItemConverter_CollectionChanged(sender, args, list);

            return list;


        }

        /// <summary>
        /// Handles only Add, Remove and Reset, so Replace and Move events leave the copy unchanged.
        /// Added items go at the end, so the copy's order need not match the source's.
        /// </summary>
        private void AnalogChanelGroupItemConverter_CollectionChanged(object sender, 
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e, 
            System.Collections.ObjectModel.ObservableCollection<object> list)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        bool needToAdd = true;
                        foreach (var included in list)
                        {
                            // == on object compares references, so an item already present is not
                            // added twice, but an equal yet distinct object is added.
                            if (included == item)
                            {
                                needToAdd = false;
                                break;
                            }
                        }
                        if (needToAdd)
                            list.Add(item);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        // Remove drops the first match by Equals and does nothing if the item is
                        // absent.
                        list.Remove(item);
                    }

                    break;
                // Reset rebuilds the copy from the current contents of the source.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    list.Clear();
                    // If the sender is not enumerable, the copy stays empty after Reset.
                    if (sender is System.Collections.IEnumerable)
                        foreach (var item in (System.Collections.IEnumerable)sender)
                            list.Add(item);
                    break;
            }
        }


    }
}
