/*
 * Abstract behavior that fills an Xceed DataGridControl with one fixed-width column per unblocked
 * channel of each Retom in the attached Retoms list. Each device also gets a padding column up to
 * six slots and a header ContentControl, published through the grid's Tag. A change to Retoms or
 * IsAdvancedMode, or a Reset of an observable Retoms list, clears and rebuilds everything. Add and
 * Remove notifications add or delete single devices. Subclasses supply each device's channels and
 * attach or detach listeners. Columns are tied to devices by field names of the form
 * "retom_{GUID}_{index}" or "retom_{GUID}_empty".
 */
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info;
using RetDriver.Info.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;

namespace DranoVan.RetomConfig.Base
{
    public abstract class RetomDigitalItemsBehavor : Behavior<DataGridControl>
    {
        /// <summary>
        /// Width in pixels of one channel slot and height of a header; padding and header widths
        /// are multiples of it.
        /// </summary>
        private const double _Size = 31;
        /// <summary>
        /// Static, so every instance shares it; AddRetom writes IsAdvancedMode onto it, and Convert
        /// reads the flag when a cell converts, so cells see the value most recently written by any
        /// instance.
        /// </summary>
        private static readonly RetomItemValueConverter _Сonverter = new RetomItemValueConverter();
        /// <summary>
        /// Header controls, one per device in the order added, exposed to the grid through its Tag
        /// in OnAttached.
        /// </summary>
        ObservableCollectionEx<ContentControl> _HeadersCollection = new ObservableCollectionEx<ContentControl>();
        /// <summary>
        /// The three templates are looked up by key in the grid's resources on first use and
        /// cached; a failed lookup leaves null, which is retried on the next call.
        /// </summary>
        DataTemplate _EmptyTemplate;
        DataTemplate _DataTemplate;
        ControlTemplate _HeaderTemplate;

        public static DependencyProperty RetomsProperty = DependencyProperty.RegisterAttached("Retoms", typeof(IEnumerable<Retom>), typeof(RetomDigitalItemsBehavor), new UIPropertyMetadata(null, OnRetomsPropertyChanged));

        public static DependencyProperty IsAdvancedModeProperty = DependencyProperty.RegisterAttached("IsAdvancedMode", typeof(bool), typeof(RetomDigitalItemsBehavor), new UIPropertyMetadata(false, OnIsAdvancedModePropertyChanged));


        public static void SetRetoms(DependencyObject obj, object value)
        {
            obj.SetValue(RetomsProperty, value);
        }
        public static IEnumerable<Retom> GetRetoms(DependencyObject obj)
        {
            return ((IEnumerable<Retom>)obj.GetValue(RetomsProperty));
        }
        public static void SetIsAdvancedMode(DependencyObject obj, object value)
        {
            obj.SetValue(IsAdvancedModeProperty, value);
        }
        public static bool GetIsAdvancedMode(DependencyObject obj)
        {
            return ((bool)obj.GetValue(IsAdvancedModeProperty));
        }

        /// <summary>
        /// The old list is cleared and unsubscribed first; a null new list ends there, leaving no
        /// columns; otherwise the behavior subscribes to the new list if it is observable and
        /// builds it.
        /// </summary>
        private static void OnRetomsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var item = dependencyObject as RetomDigitalItemsBehavor;
            if (item == null) return;
            var list = GetRetoms(dependencyObject);
            if (e.OldValue != null)
            {
                item.ClearRetoms();
                if (e.OldValue is INotifyCollectionChanged)
                    (e.OldValue as INotifyCollectionChanged).CollectionChanged -= item.Retom_CollectionChanged;
            }
            if (list==null) return;
            if (e.NewValue is INotifyCollectionChanged)
                (e.NewValue as INotifyCollectionChanged).CollectionChanged += item.Retom_CollectionChanged;
            item.AddRetoms();
        }

        /// <summary>
        /// Rebuilding makes AddRetom copy the new flag onto the shared converter and recreate the
        /// cells, so they are converted again.
        /// </summary>
        private static void OnIsAdvancedModePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var item = dependencyObject as RetomDigitalItemsBehavor;
            if (item == null) return;
            item.ClearRetoms();
            item.AddRetoms();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the full rebuild on the application's UI thread and blocks the
        /// caller until it finishes, whatever thread the subclass calls it from.
        /// </summary>
        protected void UpdateRetom(Retom retom = null)
        {
           Application.Current.Dispatcher.Invoke(() =>
            {
                ClearRetoms();
                AddRetoms();
            });
        }

        private void AddRetom(Retom retom)
        {
            if (AssociatedObject == null) return;
            // Listeners are attached even for a device whose channels are all blocked.
            AttachRetomListeners(retom);
            
            if(_DataTemplate==null)
            {
                _DataTemplate = AssociatedObject.TryFindResource("ChanelButtonDataTemplate") as DataTemplate;
            }
              

            int count = 0;
            _Сonverter.IsAdvancedMode = GetIsAdvancedMode(this);

            foreach (var chanel in GetColumnItems(retom))
            {
                // Blocked channels get no column and do not count toward the six slots.
                if (chanel.IsBlocked == false)
                {
                    var fieldName = string.Format("retom_{0}_{1}", retom.GUID.ToString(), chanel.Index);
                    // An existing column with the same field name is removed first, so adding a
                    // device again moves its channel columns to the end instead of duplicating
                    // them.
                    var column = AssociatedObject.Columns.FirstOrDefault(x => x.FieldName == fieldName);
                    if (column != null)
                    {
                        AssociatedObject.Columns.Remove(column);
                    }

                    // Path "." hands the whole row item to the converter, with this channel as the
                    // parameter, so the cell receives Tuple(row, channel, advanced flag).
                    AssociatedObject.Columns.Add(new RetomDigitalItemsDataGridColumn()
                    {
                        FieldName = fieldName
                        ,
                        Title = chanel.Name
                        ,
                        CellContentTemplate = _DataTemplate,
                        MaxWidth = _Size,
                        MinWidth = _Size,
                        DisplayMemberBindingInfo = new DataGridBindingInfo()
                        {
                            Path = new PropertyPath(@"."),
                            Converter = _Сonverter,
                            ConverterParameter = chanel
                        },
                        Retom = retom,
                        Chanel = chanel
                    });
                    count++;
                }
            }
            // Pads each device to six slots, e.g. 4 unblocked channels give one padding column 2 ×
            // 31 = 62 px wide; 6 or more channels give none.
            if (count < 6) //добавляем пустые ячейки
            {
                if (_EmptyTemplate == null)
                    _EmptyTemplate = AssociatedObject.TryFindResource("ChanelEmptyDataTemplate") as DataTemplate;
                var fieldName = string.Format("retom_{0}_empty", retom.GUID.ToString());
                var column = AssociatedObject.Columns.FirstOrDefault(x => x.FieldName == fieldName);
                if (column != null)
                {
                    AssociatedObject.Columns.Remove(column);
                }
                AssociatedObject.Columns.Add(new RetomDigitalItemsDataGridColumn()
                {

                    FieldName = fieldName
                    ,
                    Title = ""
                    ,                    
                    MaxWidth = _Size * (6 - count),
                    MinWidth = _Size * (6 - count),
                    CellContentTemplate = _EmptyTemplate,
                    DisplayMemberBindingInfo = new DataGridBindingInfo()
                    {
                        Path = new PropertyPath(@".")
                    }
                });
            }

            // Only channel columns are counted, so the header's Width is count × 31 (124 for 4
            // channels), but MinWidth 186 = 6 × 31 keeps it at least as wide as the six slots.
            AddRetomHeader(retom, count);
        }
        private void AddRetomHeader(Retom retom, int columnCount)
        {
            if (AssociatedObject == null) return;
                       
            if (_HeaderTemplate == null)
            {
                _HeaderTemplate = AssociatedObject.TryFindResource("RetomHeader") as ControlTemplate;
            }
            var newItem = new ContentControl
            {
                DataContext = retom,
                Content = retom,
                Template = _HeaderTemplate,
                Height = _Size,
                Margin = new Thickness(0, 0, 0, 0),                
                MinWidth = 186,
                Width = columnCount * _Size,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            _HeadersCollection.ChangeCollection(()=> { _HeadersCollection.Add(newItem); });
        }
        private void AddRetoms()
        {
            var retoms = GetRetoms(this);
            if (retoms == null) return;
            foreach (var retom in retoms)
                AddRetom(retom);

        }

        /// <summary>
        /// Removes every column whose field name contains "retom", padding columns included, and
        /// detaches listeners for each channel column's device. The ToArray snapshot lets columns
        /// be removed while iterating. The header list is emptied at the end.
        /// </summary>
        private void ClearRetoms()
        {
            if (AssociatedObject == null) return;
            foreach (var column in AssociatedObject.Columns.Where(x => x.FieldName.Contains("retom")).Reverse().ToArray())
            {
                AssociatedObject.Columns.Remove(column);
                if (column is RetomDigitalItemsDataGridColumn exColumn)
                {
                    if (exColumn.Retom != null)
                    {
                        DetachRetomListeners(exColumn.Retom);
                    }
                }
            }
            _HeadersCollection.ChangeCollection(() => { _HeadersCollection.Clear(); });
        }

        /// <summary>
        /// Columns are matched by the device GUID in their field name, and headers by reference
        /// equality of their DataContext with the device.
        /// </summary>
        private void DeleteRetom(Retom retom)
        {
            if (AssociatedObject == null) return;
            foreach (var column in AssociatedObject.Columns.Where(x => x.FieldName.Contains("retom") && x.FieldName.Contains(retom.GUID.ToString())).Reverse().ToArray())
            {
                AssociatedObject.Columns.Remove(column);
            }
            DetachRetomListeners(retom);
            _HeadersCollection.ChangeCollection(() =>
            {
                foreach (var item in _HeadersCollection.Where(header => header.DataContext == retom).ToArray())
                {
                    _HeadersCollection.Remove(item);
                }
            });
        }

        /// <summary>
        /// Publishes the headers through the grid's Tag, then builds any Retoms list set before the
        /// behavior attached.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Tag = _HeadersCollection;
            AddRetoms();
        }

        /// <summary>
        /// Subclass hooks: GetColumnItems returns the channels in column order, and Attach and
        /// Detach add and remove whatever listeners a device needs.
        /// </summary>
        protected abstract void AttachRetomListeners(Retom retom);
        protected abstract void DetachRetomListeners(Retom retom);
        protected abstract IEnumerable<IDigitalData> GetColumnItems(Retom retom);
        /// <summary>
        /// Reset rebuilds everything, Add appends each new device, and Remove deletes each old one,
        /// skipping null items; any other action leaves the columns as they are.
        /// </summary>
        private void Retom_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                ClearRetoms();
                AddRetoms();
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (Retom retom in e.NewItems)
                {
                    if (retom == null) continue;
                    AddRetom(retom);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (Retom retom in e.OldItems)
                {
                    if (retom == null) continue;
                    DeleteRetom(retom);
                }
            }
        }       
    }

    /// <summary>
    /// Column that keeps the device and the channel it shows
    /// </summary>
    class RetomDigitalItemsDataGridColumn : Column
    {
        /// <summary>
        /// Set only on channel columns; padding columns leave it null, and ClearRetoms detaches
        /// listeners through it.
        /// </summary>
        internal Retom Retom { get; set; }
        internal IDigitalData Chanel { get; set; }
    }
}
