/*
 * Builds the columns of a DataGridControl from the devices in the Retoms attached property. Each
 * device gets one fixed-width column per enabled channel from GetColumnItems, a spacer padding it
 * to six slots, and a header in the collection stored in the grid's Tag. Columns are found again
 * by field names starting "retom_" and containing the device GUID, which is how replacement,
 * clearing and removal work. Collection changes add, remove or rebuild devices, and IsAdvancedMode
 * changes or UpdateRetom rebuild everything. Subclasses hook device events through the attach and
 * detach methods.
 */
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info;
using RetDriver.Info.Base;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Xceed.Wpf.DataGrid;

namespace DranoVan.RetomConfig.Base
{
    /// <summary>
    /// Analog twin of RetomDigitalItemsBehavor: attaches to a DataGridControl and builds one
    /// fixed-width column per active channel (not switched off) of each device in Retoms, padding
    /// each device to six slots, with a header per device in the grid's Tag. Subclasses choose the
    /// channels and may rebuild on the device's events.
    /// </summary>
    public abstract class RetomAnalogItemsBehavor : Behavior<DataGridControl>
    {
        /// <summary>
        /// Width of one channel slot; spacer and header widths are multiples of it.
        /// </summary>
        private const double _Size = 31;
        /// <summary>
        /// Shared by every instance; AddRetom sets its mode, so the latest value applies to all
        /// grids.
        /// </summary>
        private static readonly RetomItemValueConverter _Converter = new RetomItemValueConverter();
        /// <summary>
        /// Set as the grid's Tag in OnAttached; it gets one header per added device.
        /// </summary>
        private readonly ObservableCollectionEx<ContentControl> _HeadersCollection = new ObservableCollectionEx<ContentControl>();

        /// <summary>
        /// The values are read from the behavior itself through GetRetoms(this), so they take
        /// effect only when set on the behavior.
        /// </summary>
        public static readonly DependencyProperty RetomsProperty = DependencyProperty.RegisterAttached("Retoms", typeof(IEnumerable<Retom>), typeof(RetomAnalogItemsBehavor), new UIPropertyMetadata(null, OnRetomsPropertyChanged));

        public static readonly DependencyProperty IsAdvancedModeProperty = DependencyProperty.RegisterAttached("IsAdvancedMode", typeof(bool), typeof(RetomAnalogItemsBehavor), new UIPropertyMetadata(false, OnIsAdvancedModePropertyChanged));

        public static void SetRetoms(DependencyObject obj, object value)
        {
            obj.SetValue(RetomsProperty, value);
        }
        public static IEnumerable<Retom> GetRetoms(DependencyObject obj)
        {
            return (IEnumerable<Retom>)obj.GetValue(RetomsProperty);
        }
        public static void SetIsAdvancedMode(DependencyObject obj, object value)
        {
            obj.SetValue(IsAdvancedModeProperty, value);
        }
        public static bool GetIsAdvancedMode(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAdvancedModeProperty);
        }

        private static void OnRetomsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var item = dependencyObject as RetomAnalogItemsBehavor;
            if (item == null) return;
            if (e.OldValue != null)
            {
                // The old columns are removed before the subscription moves, so even a
                // non-observable new value is rebuilt.
                item.ClearRetoms();
                if (e.OldValue is INotifyCollectionChanged)
                    (e.OldValue as INotifyCollectionChanged).CollectionChanged -= item.Retom_CollectionChanged;
            }
            if (e.NewValue is INotifyCollectionChanged)
                (e.NewValue as INotifyCollectionChanged).CollectionChanged += item.Retom_CollectionChanged;
            // Does nothing before OnAttached, since AssociatedObject is still null; OnAttached
            // then builds the columns.
            item.AddRetoms();
        }

        private static void OnIsAdvancedModePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            (dependencyObject as RetomAnalogItemsBehavor)?.UpdateRetom();
        }

        /// <summary>
        /// Rebuilds all columns on the UI thread; the caller waits for it.
        /// </summary>
        protected void UpdateRetom(Retom retom = null)
        {
            // Invoke blocks until the rebuild is done, and the rebuild covers every device, not
            // only the one passed in.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ClearRetoms();
                AddRetoms();
            });
        }

        protected virtual void AttachRetomListeners(Retom retom) { }
        protected virtual void DetachRetomListeners(Retom retom) { }
        /// <summary>
        /// Channels whose IsEnabled is false are skipped; null counts as shown.
        /// </summary>
        protected abstract IEnumerable<IAnalogInfo> GetColumnItems(Retom retom);

        protected override void OnAttached()
        {
            base.OnAttached();
            // The Tag must point at the headers before AddRetoms starts adding to them.
            AssociatedObject.Tag = _HeadersCollection;
            AddRetoms();
        }

        private void AddRetoms()
        {
            var retoms = GetRetoms(this);
            if (retoms == null || AssociatedObject == null) return;
            foreach (var retom in retoms)
                AddRetom(retom);
        }

        private void AddRetom(Retom retom)
        {
            AttachRetomListeners(retom);
            // Set for each device, so the shared converter follows the current mode.
            _Converter.IsAdvancedMode = GetIsAdvancedMode(this);
            var template = AssociatedObject.TryFindResource("ChanelButtonDataTemplate") as DataTemplate;
            int count = 0;
            foreach (var chanel in GetColumnItems(retom).Where(x => x.IsEnabled != false))
            {
                // Field names are "retom_", the GUID, "_" and the channel index, which AddColumn,
                // ClearRetoms and DeleteRetom match against.
                AddColumn(new RetomAnalogItemsDataGridColumn
                {
                    FieldName = string.Format("retom_{0}_{1}", retom.GUID, chanel.Index),
                    Title = chanel.Name,
                    CellContentTemplate = template,
                    MaxWidth = _Size,
                    MinWidth = _Size,
                    DisplayMemberBindingInfo = new DataGridBindingInfo { Path = new PropertyPath("."), Converter = _Converter, ConverterParameter = chanel },
                    Retom = retom,
                    Chanel = chanel
                });
                // With 4 enabled channels the spacer is 2 × 31 = 62 wide; with six or more there
                // is no spacer.
                count++;
            }
            // Pads to six slots, as the digital grid does.
            if (count < 6)
                AddColumn(new RetomAnalogItemsDataGridColumn
                {
                    FieldName = string.Format("retom_{0}_empty", retom.GUID),
                    Title = "",
                    MaxWidth = _Size * (6 - count),
                    MinWidth = _Size * (6 - count),
                    CellContentTemplate = AssociatedObject.TryFindResource("ChanelEmptyDataTemplate") as DataTemplate,
                    DisplayMemberBindingInfo = new DataGridBindingInfo { Path = new PropertyPath(".") }
                });

            // The width is count × 31 but never less than 186, the six slots: 8 channels give 248,
            // and 3 give 93 raised to 186.
            var header = new ContentControl
            {
                DataContext = retom,
                Content = retom,
                Template = AssociatedObject.TryFindResource("RetomHeader") as ControlTemplate,
                Height = _Size,
                MinWidth = 186,
                Width = count * _Size
            };
            _HeadersCollection.ChangeCollection(() => _HeadersCollection.Add(header));
        }

        /// <summary>
        /// A column with the same field name is replaced, so a device added again keeps one column
        /// per channel.
        /// </summary>
        private void AddColumn(RetomAnalogItemsDataGridColumn column)
        {
            // The replaced column is removed and the new one appended, so it moves to the end.
            var old = AssociatedObject.Columns.FirstOrDefault(x => x.FieldName == column.FieldName);
            if (old != null)
                AssociatedObject.Columns.Remove(old);
            AssociatedObject.Columns.Add(column);
        }

        private void ClearRetoms()
        {
            if (AssociatedObject == null) return;
            // Every field containing "retom" matches, spacers included; spacers carry no Retom, so
            // they trigger no detach, while a device is detached once per channel column. ToArray
            // takes a snapshot before removing.
            foreach (var column in AssociatedObject.Columns.Where(x => x.FieldName.Contains("retom")).ToArray())
            {
                AssociatedObject.Columns.Remove(column);
                var retom = (column as RetomAnalogItemsDataGridColumn)?.Retom;
                if (retom != null)
                    DetachRetomListeners(retom);
            }
            _HeadersCollection.ChangeCollection(() => _HeadersCollection.Clear());
        }

        private void DeleteRetom(Retom retom)
        {
            if (AssociatedObject == null) return;
            // Matches columns by the GUID text in the field name.
            foreach (var column in AssociatedObject.Columns.Where(x => x.FieldName.Contains("retom") && x.FieldName.Contains(retom.GUID.ToString())).ToArray())
                AssociatedObject.Columns.Remove(column);
            // Detaches once per device, unlike ClearRetoms, which detaches once per column.
            DetachRetomListeners(retom);
            _HeadersCollection.ChangeCollection(() =>
            {
                foreach (var header in _HeadersCollection.Where(x => x.DataContext == retom).ToArray())
                    _HeadersCollection.Remove(header);
            });
        }

        private void Retom_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset rebuilds from whatever the collection now holds.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ClearRetoms();
                AddRetoms();
            }
            else if (e.Action == NotifyCollectionChangedAction.Add && AssociatedObject != null)
            {
                // Adds are ignored before the behavior is attached; OnAttached builds all devices
                // later.
                foreach (Retom retom in e.NewItems)
                    if (retom != null) AddRetom(retom);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (Retom retom in e.OldItems)
                    if (retom != null) DeleteRetom(retom);
            }
        }
    }
}
