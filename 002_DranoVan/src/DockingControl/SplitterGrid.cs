/*
 * Lays out the Items of a WPF docking pane as resizable star-sized columns or rows with a
 * GridSplitter between neighbours, or as tabs, and saves or loads that layout as XML. Changes to
 * Items reach Items_CollectionChanged, which calls InsertItems or RemoveItems; these keep
 * ColumnDefinitions or RowDefinitions, one entry per item, in step with the template grid, where
 * item and splitter cells alternate. In Column and Row mode every item that is not a SplitterGrid
 * is wrapped in a new Tab-mode SplitterGrid, so nested grids form a tree whose children point up
 * through _parentGrid. Highlight flags travel up that tree, and SetHighlightContent walks down it
 * to the highlighted tab pane. Template parts are only found in OnApplyTemplate, so until it has
 * run the layout methods return without doing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Data;
using CalvaZa.Tools;
using CalvaZa.Tools.XML;

namespace DranoVan.DockingControl
{
    /// <summary>
    /// Serialized as a SplitterGrid element in the WPF presentation XML namespace, and Items is the
    /// XAML content property, so child elements written inside it in markup become panes.
    /// </summary>
    [Serializable()]
    [XmlRoot("SplitterGrid", Namespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation", IsNullable = false)]
    [ContentProperty("Items")]
    public class SplitterGrid : UserControl, IXmlSerializable
    {

        #region Variables

        private System.Windows.Size _arrange_bounds;

        #endregion

        #region Properties

        /// <summary>
        /// Marks this pane as the current drop target; OnIsDockHighlightPropertyChanged copies each
        /// change to the parent grid, so a highlighted leaf also highlights every grid above it.
        /// </summary>
        public static readonly DependencyProperty IsDockHighlightProperty = DependencyProperty.Register("IsDockHighlight", typeof(bool), typeof(SplitterGrid), new PropertyMetadata(false, OnIsDockHighlightPropertyChanged));
        public bool IsDockHighlight
        {
            get { return (bool)GetValue(IsDockHighlightProperty); }
            set { SetValue(IsDockHighlightProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so each instance creates its own collection in the constructor;
        /// replacing it triggers a full rebuild through Update.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(IList), typeof(SplitterGrid), new PropertyMetadata(null, OnItemsPropertyChanged));
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Bindable(true)]
        [XmlSerializable]
        public IList Items
        {
            get { return (IList)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Registered as an attached property with a default of one star, so it can also be set on
        /// any UIElement through SetSize; InsertItems binds the column or row that holds a child
        /// grid two-way to that child's Size, so dragging a splitter changes the child's Size.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.RegisterAttached("Size", typeof(GridLength), typeof(SplitterGrid), new PropertyMetadata(new GridLength(1.0, GridUnitType.Star)));
        [XmlSerializable]
        public GridLength Size
        {
            get { return (GridLength)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public static void SetSize(UIElement element, GridLength value)
        {
            element.SetValue(SizeProperty, value);
        }

        public static GridLength GetSize(UIElement element)
        {
            return (GridLength)element.GetValue(SizeProperty);
        }

        /// <summary>
        /// Holds the width of a column while its pane is hidden, so Item_IsVisibleChanged can
        /// restore it and WriteXml can save it instead of Auto.
        /// </summary>
        private GridLength SavedSize { get; set; }

        //バーの幅を指定
        public static readonly DependencyProperty SplitterWidthProperty = DependencyProperty.Register("SplitterWidth", typeof(double), typeof(SplitterGrid), new PropertyMetadata(double.NaN));//グリッドを分割するバーの幅を取得または設定
        [XmlSerializable]
        public double SplitterWidth
        {
            get { return (double)GetValue(SplitterWidthProperty); }
            set { SetValue(SplitterWidthProperty, value); }
        }
        public static readonly DependencyProperty SplitterBrushProperty = DependencyProperty.Register("SplitterBrush", typeof(Brush), typeof(SplitterGrid));//分割バーの背景
        [XmlSerializable]
        public Brush SplitterBrush
        {
            get { return (Brush)GetValue(SplitterBrushProperty); }
            set { SetValue(SplitterBrushProperty, value); }
        }

        /// <summary>
        /// Changing the mode rebuilds the whole layout through Update, because column, row and tab
        /// modes use different template parts.
        /// </summary>
        public static readonly DependencyProperty DockTypeProperty = DependencyProperty.Register("DockType", typeof(DockTypeEnum), typeof(SplitterGrid), new PropertyMetadata(DockTypeEnum.Column, OnOrientationPropertyChanged));
        [XmlSerializable]
        public DockTypeEnum DockType
        {
            get
            {
                return (DockTypeEnum)GetValue(DockTypeProperty);
            }
            set
            {
                SetValue(DockTypeProperty, value);
            }
        }

        /// <summary>
        /// One definition per entry of Items, in the same order; the same objects are also placed
        /// in the template grid, which holds an extra Auto-sized definition for each splitter.
        /// </summary>
        public static readonly DependencyProperty RowDefenitionsProperty = DependencyProperty.Register("RowDefinitions", typeof(IList<RowDefinition>), typeof(SplitterGrid), new PropertyMetadata(null));
        public IList<RowDefinition> RowDefinitions
        {
            get
            {
                return (IList<RowDefinition>)GetValue(RowDefenitionsProperty);
            }
            set
            {
                SetValue(RowDefenitionsProperty, value);
            }
        }

        public static readonly DependencyProperty ColumnDefinitionsProperty = DependencyProperty.Register("ColumnDefinitions", typeof(IList<ColumnDefinition>), typeof(SplitterGrid), new PropertyMetadata(null));
        public IList<ColumnDefinition> ColumnDefinitions
        {
            get
            {
                return (IList<ColumnDefinition>)GetValue(ColumnDefinitionsProperty);
            }
            set
            {
                SetValue(ColumnDefinitionsProperty, value);
            }
        }

        /// <summary>
        /// Null means no index has been chosen; otherwise it follows the tab control's selection,
        /// and values past the last tab are clamped to the last tab.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int?), typeof(SplitterGrid), new PropertyMetadata(null, OnSelectedItemsPropertyChanged));
        [Bindable(true)]
        [XmlSerializable]
        public int? SelectedIndex
        {
            get { return (int?)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        /// <summary>
        /// Tabコントロールのヘッダーを表示する設定
        /// </summary>
        public static readonly DependencyProperty ShowHeaderProperty = DependencyProperty.Register("ShowHeader", typeof(bool?), typeof(SplitterGrid), new PropertyMetadata(null));
        /// <summary>
        /// Nullable so that null can mean "not set here": OnApplyTemplate then binds it to the
        /// parent grid's value.
        /// </summary>
        [XmlSerializable]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Bindable(true)]
        public bool? ShowHeader
        {
            get { return (bool?)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }

        /// <summary>
        /// Declared again over the inherited Visibility so that it carries the XmlSerializable and
        /// Localizability attributes; it reads and writes the same VisibilityProperty as the base
        /// property.
        /// </summary>
        [XmlSerializable]
        [Localizability(LocalizationCategory.None, Readability = Readability.Unreadable)]
        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Uses the theme style keyed on SplitterGrid, whose template supplies the PART_Items,
        /// PART_TabControl and PART_Highlight parts.
        /// </summary>
        static SplitterGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitterGrid), new FrameworkPropertyMetadata(typeof(SplitterGrid)));
        }

        /// <summary>
        /// Setting Items here runs OnItemsPropertyChanged, but LoadItems returns at once because no
        /// template part exists yet; the collections must be ObservableCollections because
        /// OnApplyTemplate casts Items to INotifyCollectionChanged.
        /// </summary>
        public SplitterGrid()
        {
            Items = new ObservableCollection<Object>();
            RowDefinitions = new ObservableCollection<RowDefinition>();
            ColumnDefinitions = new ObservableCollection<ColumnDefinition>();
        }
        #endregion

        #region Overided Methods

        private Border _borderHighlight = null;
        private Grid _grid_items = null;
        private SplitterTabControl _tab_items = null;
        /// <summary>
        /// Set by the containing SplitterGrid when it inserts this one, and used to send highlight
        /// changes upward and to remove this pane from its parent once it is empty.
        /// </summary>
        private SplitterGrid _parentGrid = null;
        /// <summary>
        /// Becomes true only after the CollectionChanged handler is attached, so InsertItems knows
        /// whether there is a handler to detach while it rewrites Items.
        /// </summary>
        private Boolean _isApplyTemplate = false;

        /// <summary>
        /// Finds the template parts, rebuilds the layout from Items, then attaches the handlers;
        /// removing each handler before adding it keeps a single subscription when the template is
        /// applied more than once.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template == null) return;

            // すでにテンプレートを取得した後であれば、対象とするイベントを削除して重複を避ける
            if (null != _tab_items)
            {
                _tab_items.SelectionChanged -= Tab_itemsOnSelectionChanged;
            }

            // A part that is missing or of the wrong type leaves its field null, and each layout
            // method then skips that mode.
            _grid_items = Template.FindName("PART_Items", this) as Grid;
            _tab_items = Template.FindName("PART_TabControl", this) as SplitterTabControl;
            _borderHighlight = Template.FindName("PART_Highlight", this) as Border;

            LoadItems();

            if (null != _tab_items)
            {
                _tab_items.SelectionChanged += Tab_itemsOnSelectionChanged;
            }

            // Set before the CollectionChanged subscription below, so later Items edits made
            // inside InsertItems detach and reattach this handler.
            _isApplyTemplate = true;

            ((INotifyCollectionChanged)Items).CollectionChanged -= Items_CollectionChanged;
            ((INotifyCollectionChanged)Items).CollectionChanged += Items_CollectionChanged;

            // ShowHeader値が無い、かつ、自分がSplitterGridのアイテムにいる場合
            if (!ShowHeader.HasValue && !IfSetLocalValue(this, ShowHeaderProperty) && _parentGrid != null)
            {
                //Grid親のSpliterGridから設定を引き継ぐ
                Binding b = new Binding()
                {
                    Path = new PropertyPath(nameof(_parentGrid.ShowHeader)),
                    Source = _parentGrid
                };

                this.SetBinding(ShowHeaderProperty, b);
            }
        }

        /// <summary>
        /// Sends the tab control's selection into SelectedIndex; OnSelectedItemsPropertyChanged
        /// then finds the same index and changes nothing, so the two do not loop.
        /// </summary>
        private void Tab_itemsOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnTabItemSelectionChanged(e);
        }

        private void OnTabItemSelectionChanged(SelectionChangedEventArgs e)
        {
            if (null != _tab_items)
                SelectedIndex = _tab_items.SelectedIndex;
        }

        /// <summary>
        /// Rebuilds the template parts from scratch. ColumnDefinitions and RowDefinitions are not
        /// cleared, so existing entries, and the sizes they hold, are reused when the items are
        /// inserted again.
        /// </summary>
        internal void LoadItems()
        {
            if (null == _grid_items)
                return;
            // アイテムを全て削除
            _grid_items.Children.Clear();
            _grid_items.ColumnDefinitions.Clear();
            _grid_items.RowDefinitions.Clear();
            if (null != _tab_items) _tab_items.Items.Clear();

            // アイテムのインサート処理
            InsertItems(0, Items);

        }
        /// <summary>
        /// A WPF element can have only one logical parent, so an item is detached from its previous
        /// Panel or ItemsControl before it is added here; other kinds of parent are left as they
        /// are.
        /// </summary>
        private void RemoveParent(FrameworkElement element)
        {
            if (null != element && null != element.Parent)
            {
                if (element.Parent is System.Windows.Controls.Panel)
                    (element.Parent as System.Windows.Controls.Panel).Children.Remove(element);
                else if (element.Parent is System.Windows.Controls.ItemsControl)
                    (element.Parent as System.Windows.Controls.ItemsControl).Items.Remove(element);
            }
        }

        /// <summary>
        /// Inserts list, whose first entry is at position index of Items, into the active template
        /// part. In the grid modes item k sits in child cell 2k, with its splitter in cell 2k-1
        /// just before it. Item 0 has no splitter before it, and gets one after it only when it is
        /// inserted ahead of existing items.
        /// </summary>
        private void InsertItems(int index, IList list)
        {
            if (null == _grid_items)
                return;
            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i] as FrameworkElement;
                // Watches visibility so a hidden pane can collapse its column; RemoveItems removes
                // this handler again.
                if (item != null) item.IsVisibleChanged += Item_IsVisibleChanged;
            }

            int idx = index;
            switch (DockType)
            {
                case DockTypeEnum.Column:
                    // Turns an item position into a grid cell: position 2 maps to cell 3, where
                    // the splitter that belongs before the item is inserted and pushes the item
                    // into cell 4.
                    if (idx > 0)
                        idx = idx * 2 - 1;

                    for (int i = 0; i < list.Count; i++)
                    {
                        UIElement item = list[i] as UIElement;
                        int itemIndex = Items.IndexOf(item);

                        // An item without a definition gets a new one, star-sized at the average
                        // of the existing widths, or 1 if there are none or the average is about
                        // zero; for example widths 2 and 1 give 1.5*.
                        if (ColumnDefinitions.Count < Items.Count)
                        {
                            double widthVal = 1.0;
                            if (ColumnDefinitions.Count > 0)
                            {
                                widthVal = 0.0;
                                foreach (ColumnDefinition col in ColumnDefinitions)
                                    widthVal += col.Width.Value;
                                widthVal = widthVal / ColumnDefinitions.Count;
                            }
                            if (Math.Abs(widthVal) < GlobalConstants.epsilon )
                                widthVal = 1;
                            ColumnDefinitions.Insert(itemIndex, new ColumnDefinition() { Width = new GridLength(widthVal, GridUnitType.Star), MinWidth = 150 });
                        }

                        ColumnDefinition colDef = ColumnDefinitions[itemIndex];
                        // A definition may belong to only one Grid's collection at a time, so it
                        // is removed from any Grid that still holds it before being inserted
                        // below.
                        if (null != colDef.Parent && colDef.Parent is Grid)
                            (colDef.Parent as Grid).ColumnDefinitions.Remove(colDef);

                        // Wraps a bare element in a new Tab-mode grid and puts the wrapper at its
                        // place in Items; the handler is detached while doing this, so the Remove
                        // and Insert do not re-enter RemoveItems and InsertItems.
                        if (!(item is SplitterGrid))
                        {
                            SplitterGrid grid = new SplitterGrid() { DockType = DockTypeEnum.Tab };
                            grid.Items.Add(item as UIElement);
                            if (_isApplyTemplate) ((INotifyCollectionChanged)Items).CollectionChanged -= Items_CollectionChanged;
                            Items.Remove(item);
                            item = grid;
                            Items.Insert(index, item);
                            if (_isApplyTemplate) ((INotifyCollectionChanged)Items).CollectionChanged += Items_CollectionChanged;
                        }

                        if (item is SplitterGrid)
                        {
                            SplitterGrid grid = ((SplitterGrid)item);
                            // If the column is more than ten times the grid's Size, the column
                            // width wins: a width of 1.5 against a Size of 0.1 gives 15, so Size
                            // becomes 1.5 with its own unit type kept.
                            if (colDef.Width.Value / grid.Size.Value > 10)
                                grid.Size = new GridLength(colDef.Width.Value, grid.Size.GridUnitType);

                            Binding b = new Binding()
                            {
                                Path = new PropertyPath(nameof(grid.Size)),
                                Source = item,
                                Mode = BindingMode.TwoWay
                            };

                            BindingOperations.SetBinding(colDef, ColumnDefinition.WidthProperty, b);
                        }

                        _grid_items.ColumnDefinitions.Insert(idx, colDef);

                        RemoveParent(item as FrameworkElement);
                        _grid_items.Children.Insert(idx, item);
                        Grid.SetColumn(item, idx);
                        if (item is SplitterGrid)
                        {
                            ((SplitterGrid)item)._parentGrid = this;
                            if (((SplitterGrid)item).IsDockHighlight)
                                IsDockHighlight = true;
                        }
                        // A splitter is added before every item except the first; the first item
                        // gets one after it only when inserted into existing items. With idx 0 the
                        // splitter and its Auto column go into cell 1.
                        if (idx > 0 || list.Count < Items.Count)
                        {
                            _grid_items.ColumnDefinitions.Insert(idx == 0 ? 1 : idx, new ColumnDefinition() { Width = GridLength.Auto });

                            var _splitter = new GridSplitter() { VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Center, ShowsPreview = true, DragIncrement = 1.0 };

                            _grid_items.Children.Insert(idx == 0 ? 1 : idx, _splitter);
                            Grid.SetColumn(_splitter, idx == 0 ? 1 : idx);

                            idx += 1;
                        }

                        idx += 1;
                        index += 1;
                    }

                    // The insertions above shift later children, so every child's column index is
                    // set again to its position.
                    for (int i = 0; i < _grid_items.Children.Count; i++)
                        Grid.SetColumn(_grid_items.Children[i], i);

                    break;
                case DockTypeEnum.Row:
                    if (idx > 0)
                        idx = idx * 2 - 1;

                    for (int i = 0; i < list.Count; i++)
                    {
                        UIElement item = list[i] as UIElement;


                        // Same layout rules as the column case, turned by a right angle: the new
                        // definition is inserted at position index and averages the existing
                        // heights.
                        if (RowDefinitions.Count < Items.Count)
                        {
                            double val = 1;
                            if (RowDefinitions.Count > 0)
                            {
                                val = 0;
                                foreach (RowDefinition col in RowDefinitions)
                                    val += col.Height.Value;
                                val = val / RowDefinitions.Count;
                            }
                            RowDefinitions.Insert(index, new RowDefinition() { Height = new GridLength(val, GridUnitType.Star), MinHeight = 150 });
                        }

                        RowDefinition colDef = RowDefinitions[index];
                        if (null != colDef.Parent && colDef.Parent is Grid)
                            (colDef.Parent as Grid).RowDefinitions.Remove(colDef);

                        if (!(item is SplitterGrid))
                        {
                            SplitterGrid grid = new SplitterGrid() { DockType = DockTypeEnum.Tab };
                            grid.Items.Add(item as UIElement);
                            if (_isApplyTemplate) ((INotifyCollectionChanged)Items).CollectionChanged -= Items_CollectionChanged;
                            Items.Remove(item);
                            item = grid;
                            Items.Insert(index, item);
                            if (_isApplyTemplate) ((INotifyCollectionChanged)Items).CollectionChanged += Items_CollectionChanged;
                        }
                        if (item is SplitterGrid)
                        {
                            SplitterGrid grid = ((SplitterGrid)item);
                            if (colDef.Height.Value / grid.Size.Value > 10)
                                grid.Size = new GridLength(colDef.Height.Value, grid.Size.GridUnitType);

                            Binding b = new Binding()
                            {
                                Path = new PropertyPath(nameof(grid.Size)),
                                Source = item,
                                Mode = BindingMode.TwoWay
                            };

                            BindingOperations.SetBinding(colDef, RowDefinition.HeightProperty, b);
                        }
                        _grid_items.RowDefinitions.Insert(idx, colDef);

                        RemoveParent(item as FrameworkElement);
                        _grid_items.Children.Insert(idx, item);
                        Grid.SetRow(item, idx);
                        if (item is SplitterGrid)
                        {
                            ((SplitterGrid)item)._parentGrid = this;
                            if (((SplitterGrid)item).IsDockHighlight)
                                IsDockHighlight = true;
                        }
                        // Horizontal splitter that resizes rows; it fills the Auto row inserted
                        // next to the item, as in the column case.
                        if (idx > 0 || list.Count < Items.Count)
                        {
                            _grid_items.RowDefinitions.Insert(idx == 0 ? 1 : idx, new RowDefinition() { Height = GridLength.Auto });

                            var _splitter = new GridSplitter() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch, ShowsPreview = true, ResizeDirection = GridResizeDirection.Rows };

                            _grid_items.Children.Insert(idx == 0 ? 1 : idx, _splitter);
                            Grid.SetRow(_splitter, idx == 0 ? 1 : idx);

                            idx += 1;
                        }
                        idx += 1;
                        index += 1;
                    }
                    // The row insertions shift later children too, so every child's row index is
                    // set again to its position.
                    for (int i = 0; i < _grid_items.Children.Count; i++)
                        Grid.SetRow(_grid_items.Children[i], i);

                    break;
                // In tab mode each item becomes a tab at the next position, and there are no
                // definitions or splitters.
                case DockTypeEnum.Tab:
                    if (null == _tab_items)
                        return;
                    if (_tab_items.Visibility != System.Windows.Visibility.Visible)
                        _tab_items.Visibility = System.Windows.Visibility.Visible;

                    foreach (var item in list)
                    {
                        {
                            RemoveParent(item as FrameworkElement);
                            _tab_items.Items.Insert(idx, item as UIElement);

                            if (item is SplitterGrid)
                                ((SplitterGrid)item)._parentGrid = this;

                            // Selection after each insert: the stored SelectedIndex if it is in
                            // range, otherwise the last tab; with no stored index, the first tab
                            // if nothing is selected yet.
                            if (null != SelectedIndex)
                            {
                                if (SelectedIndex < _tab_items.Items.Count)
                                {
                                    _tab_items.SelectedIndex = SelectedIndex.Value;
                                }
                                else
                                {
                                    _tab_items.SelectedIndex = _tab_items.Items.Count - 1;
                                }
                            }
                            else
                            {
                                if (_tab_items.SelectedIndex == -1)
                                    _tab_items.SelectedIndex = 0;
                            }
                        }
                        idx++;
                    }
                    break;
            }
        }
        /// <summary>
        /// Only column mode reacts. Hiding an item collapses its column to Auto with a MinWidth of
        /// 0 and collapses its splitter; showing it again restores the saved width and the 150
        /// minimum and shows the splitter.
        /// </summary>
        private void Item_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isVisibled = (bool)e.NewValue;
            if (isVisibled)
            {
                switch (DockType)
                {
                    case DockTypeEnum.Column:
                        int idx = Items.IndexOf(sender);
                        // Finds the item's splitter cell: 2k-1 for item k, or cell 1 for item 0,
                        // whose splitter follows it.
                        int sIdx = idx;
                        if (idx >= 0 && idx < ColumnDefinitions.Count)
                        {
                            ColumnDefinition colDef = ColumnDefinitions[idx];
                            if (sender is SplitterGrid)
                                if (((SplitterGrid)sender).SavedSize != GridLength.Auto)
                                    colDef.Width = ((SplitterGrid)sender).SavedSize;

                            colDef.MinWidth = 150;

                            if (sIdx > 0)
                                sIdx = sIdx * 2 - 1;

                            if (sIdx + 1 < _grid_items.Children.Count)
                            {
                                UIElement item = _grid_items.Children[sIdx == 0 ? 1 : sIdx];
                                if (item is GridSplitter)
                                {
                                    ((GridSplitter)item).Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                switch (DockType)
                {
                    case DockTypeEnum.Column:
                        int idx = Items.IndexOf(sender);
                        int sIdx = idx;
                        if (idx >= 0 && idx < ColumnDefinitions.Count)
                        {
                            ColumnDefinition colDef = ColumnDefinitions[idx];
                            if (sender is SplitterGrid)
                                ((SplitterGrid)sender).SavedSize = colDef.Width;

                            colDef.Width = GridLength.Auto;
                            colDef.MinWidth = 0;

                            if (sIdx > 0)
                                sIdx = sIdx * 2 - 1;

                            if (sIdx + 1 < _grid_items.Children.Count)
                            {
                                UIElement item = _grid_items.Children[sIdx == 0 ? 1 : sIdx];
                                if (item is GridSplitter)
                                {
                                    ((GridSplitter)item).Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Removes each item's cell, then one neighbouring splitter: the splitter just before it,
        /// or for cell 0 the splitter that moves into cell 0 after the removal. With cells
        /// I0,S,I1,S,I2, removing I1 at cell 2 leaves I0,S,S,I2, and then removing cell 1 leaves
        /// I0,S,I2.
        /// </summary>
        private void RemoveItems(int idx, IList list)
        {
            if (null == _grid_items)
                return;
            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i] as FrameworkElement;
                if (item != null) item.IsVisibleChanged -= Item_IsVisibleChanged;
            }

            switch (DockType)
            {
                case DockTypeEnum.Column:
                    foreach (var item in list)
                    {
                        int idxItem = _grid_items.Children.IndexOf(item as UIElement);
                        if (idxItem >= 0)
                        {
                            _grid_items.Children.RemoveAt(idxItem);
                            if (idxItem < _grid_items.ColumnDefinitions.Count)
                                _grid_items.ColumnDefinitions.RemoveAt(idxItem);
                            if (idxItem > 1)
                            {
                                idxItem--;
                                _grid_items.Children.RemoveAt(idxItem);
                                if (idxItem < _grid_items.ColumnDefinitions.Count)
                                    _grid_items.ColumnDefinitions.RemoveAt(idxItem);
                            }
                            else if (idxItem == 0 && _grid_items.Children.Count > 0)
                            {
                                _grid_items.Children.RemoveAt(idxItem);
                                if (idxItem < _grid_items.ColumnDefinitions.Count)
                                    _grid_items.ColumnDefinitions.RemoveAt(idxItem);
                            }
                        }
                        // Each removed item drops the definition at the removal's starting
                        // position, because the later entries shift down into that slot.
                        ColumnDefinitions.RemoveAt(idx);
                    }
                    for (int i = idx; i < _grid_items.Children.Count; i++)
                        Grid.SetColumn(_grid_items.Children[i], i);
                    // A grid left with no children takes itself out of its parent's Items, which
                    // fires that parent's own RemoveItems, so empty panes disappear up the tree.
                    if (_grid_items.Children.Count == 0 && _parentGrid != null)
                        _parentGrid.Items.Remove(this);

                    break;
                case DockTypeEnum.Row:
                    foreach (var item in list)
                    {
                        int idxItem = _grid_items.Children.IndexOf(item as UIElement);
                        if (idxItem >= 0)
                        {
                            _grid_items.Children.RemoveAt(idxItem);
                            if (idxItem < _grid_items.RowDefinitions.Count)
                                _grid_items.RowDefinitions.RemoveAt(idxItem);
                            if (idxItem > 1)
                            {
                                idxItem--;
                                _grid_items.Children.RemoveAt(idxItem);
                                if (idxItem < _grid_items.RowDefinitions.Count)
                                    _grid_items.RowDefinitions.RemoveAt(idxItem);
                            }
                            else if (idxItem == 0 && _grid_items.Children.Count > 0)
                            {
                                _grid_items.Children.RemoveAt(idxItem);
                                if (idxItem < _grid_items.RowDefinitions.Count)
                                    _grid_items.RowDefinitions.RemoveAt(idxItem);
                            }
                        }
                        // Same removal as the column case, except that the row definition is only
                        // removed while the index is still in range.
                        if (idx < RowDefinitions.Count)
                            RowDefinitions.RemoveAt(idx);
                    }
                    for (int i = idx; i < _grid_items.Children.Count; i++)
                        Grid.SetRow(_grid_items.Children[i], i);
                    if (_grid_items.Children.Count == 0 && _parentGrid != null)
                        _parentGrid.Items.Remove(this);

                    break;
                case DockTypeEnum.Tab:
                    if (null == _tab_items)
                        return;
                    foreach (var item in list)
                    {
                        {
                            _tab_items.Items.Remove(item);
                        }
                    }
                    // A tab pane with no tabs left takes itself out of its parent, if the parent
                    // still holds it.
                    if (_tab_items.Items.Count == 0)
                    {
                        if (_parentGrid != null)
                        {
                            if (_parentGrid.Items.Contains(this))
                                _parentGrid.Items.Remove(this);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Runs when Items is cleared. Unlike LoadItems, it also empties ColumnDefinitions and
        /// RowDefinitions, so new items start from default sizes.
        /// </summary>
        protected void ResetItems()
        {
            if (null != _grid_items)
            {
                _grid_items.Children.Clear();
                _grid_items.RowDefinitions.Clear();
                _grid_items.ColumnDefinitions.Clear();
            }
            if (null != _tab_items)
                _tab_items.Items.Clear();

            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
        }
        /// <summary>
        /// Replace and Move leave the layout unchanged; only Add, Remove and Reset are handled.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int idx = 0;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    idx = e.NewStartingIndex;
                    InsertItems(idx, e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    idx = e.OldStartingIndex;
                    RemoveItems(idx, e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ResetItems();
                    break;
            }
        }

        /// <summary>
        /// Turning the flag off on a column or row grid clears the first highlighted child, which
        /// in turn clears its own child, so the flag is cleared down one branch. This casts every
        /// item to SplitterGrid, which the wrapping in InsertItems provides.
        /// </summary>
        private static void OnIsDockHighlightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SplitterGrid splitterGrid = d as SplitterGrid;
            if (null == splitterGrid)
                return;
            bool isRemove = false;
            if (!(bool)e.NewValue)
            {
                if (splitterGrid.DockType != DockTypeEnum.Tab)
                {
                    foreach (SplitterGrid item in splitterGrid.Items)
                    {
                        if (item != null && item.IsDockHighlight)
                        {
                            item.IsDockHighlight = false;
                            break;
                        }
                    }
                }
                else
                {
                    // An empty tab pane that loses its highlight is removed from its parent once
                    // the value has been passed up.
                    if (splitterGrid.Items.Count < 1)
                        isRemove = true;
                }
            }
            if (null != splitterGrid._parentGrid)
            {
                // Every change is copied to the parent, so both setting and clearing the flag
                // travel up to the root.
                splitterGrid._parentGrid.IsDockHighlight = (bool)e.NewValue;
                if (isRemove)
                    splitterGrid._parentGrid.Items.Remove(splitterGrid);

            }
        }

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SplitterGrid splitterGrid = d as SplitterGrid;
            if (null != splitterGrid)
            {
                splitterGrid.Update();
            }
        }

        private static void OnItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SplitterGrid splitterGrid = d as SplitterGrid;
            if (null != splitterGrid)
            {
                splitterGrid.Update();
            }
        }

        /// <summary>
        /// A null index is ignored. An index past the end selects the last tab: with 3 tabs, 5
        /// selects index 2. With no tabs this gives -1, which means no selection.
        /// </summary>
        private static void OnSelectedItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SplitterGrid splitterGrid = d as SplitterGrid;
            if (null != splitterGrid && null != splitterGrid._tab_items)
            {
                int? newIndex = (int?)e.NewValue;
                if (!newIndex.HasValue)
                    return;
                if (newIndex != splitterGrid._tab_items.SelectedIndex)
                {
                    if (newIndex < splitterGrid._tab_items.Items.Count)
                    {
                        splitterGrid._tab_items.SelectedIndex = newIndex.Value;
                    }
                    else if (splitterGrid._tab_items.SelectedIndex != splitterGrid._tab_items.Items.Count - 1)
                    {
                        splitterGrid._tab_items.SelectedIndex = splitterGrid._tab_items.Items.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// When the incoming bounds differ from _arrange_bounds, the grid and tab parts are
        /// arranged to the full size at the origin before the base arrange.
        /// </summary>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            if (_arrange_bounds.Height != arrangeBounds.Height || _arrange_bounds.Width != arrangeBounds.Width)
            {
                _cachedRect.Width = arrangeBounds.Width;
                _cachedRect.Height = arrangeBounds.Height;
                if (null != _grid_items)
                    _grid_items.Arrange(_cachedRect);
                if (null != _tab_items)
                    _tab_items.Arrange(_cachedRect);
            }
            return base.ArrangeOverride(arrangeBounds);
        }

        #endregion

        #region Methods
        /// <summary>
        /// A Rect at the origin that is reused on each arrange pass; ArrangeOverride overwrites
        /// only its width and height.
        /// </summary>
        private Rect _cachedRect = new Rect()
        {
            X = 0,
            Y = 0,
            Width = 0,
            Height = 0
        };

        private void Update()
        {
            LoadItems();
        }

        /// <summary>
        /// Always returns true; AllowDrop lets this pane receive drag and drop.
        /// </summary>
        public bool SetHighlight()
        {
            IsDockHighlight = true;
            AllowDrop = true;
            return true;
        }

        /// <summary>
        /// Returns false unless this pane is highlighted. A tab pane takes the element as a new
        /// selected tab; a column or row pane passes the element to its first highlighted child.
        /// </summary>
        public bool SetHighlightContent(UIElement element)
        {
            if (!IsDockHighlight)
                return false;
            if (DockType == DockTypeEnum.Tab)
            {
                // A dragged DockingControl has its window closed before it is added here as a tab.
                if (element is DockingControl)
                    ((DockingControl)element).CloseWindow();

                // Adding before clearing the highlight matters: clearing it on an empty tab pane
                // would make OnIsDockHighlightPropertyChanged remove the pane from its parent.
                Items.Add(element);
                IsDockHighlight = false;
                SelectedIndex = Items.Count - 1;
                return true;
            }
            else
            {
                // Expects every item to be a SplitterGrid, as InsertItems arranges in column and
                // row mode; returns false if no child is highlighted.
                foreach (SplitterGrid grid in Items)
                {
                    if (grid.IsDockHighlight)
                    {
                        return grid.SetHighlightContent(element);
                    }
                }
                return false;
            }
        }
        #endregion

        #region IXmlSerializable メンバ
        public XmlSchema GetSchema()
        {
            return null;
        }


        /// <summary>
        /// An empty element returns before Items is touched. Otherwise Items is cleared, DockType
        /// and Size are read from the attributes, and each child element is handed to
        /// ParseXmlElement.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            string tagName = reader.LocalName;
            bool isEmptyElement = reader.IsEmptyElement;

            if (reader.IsEmptyElement)
                return;

            Items.Clear();
            XmlReader subTree = reader.ReadSubtree();
            subTree.MoveToContent();

            DockTypeEnum dit = DockTypeEnum.Column;
            string type = subTree["DockType"];

            if (!string.IsNullOrEmpty(type))
            {
                // An unknown DockType string leaves the current mode as it is; setting a valid one
                // rebuilds the layout.
                if (Enum.TryParse<DockTypeEnum>(type, out dit))
                    this.DockType = dit;
            }

            string size = subTree["Size"];
            if (!string.IsNullOrEmpty(size))
            {
                // Sizes use XAML GridLength syntax: "2*" becomes a GridLength element containing
                // 2*, which parses to two stars, and "Auto" parses to Auto.
                size = @"<GridLength xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" + size + "</GridLength>";
                Size = (GridLength)XamlReader.Parse(size);
            }

            subTree.ReadStartElement();
            subTree.MoveToContent();

            // Each child is read through its own subtree reader; the loop stops once the
            // underlying reader reaches the closing tag of this element.
            do
            {
                isEmptyElement = subTree.IsEmptyElement;

                XmlReader reader1 = subTree.ReadSubtree();
                reader1.MoveToContent();
                ParseXmlElement(reader1);

                if (!isEmptyElement && subTree.NodeType == XmlNodeType.EndElement)
                    subTree.ReadEndElement();
                else
                    subTree.Read();

            } while (reader.NodeType != XmlNodeType.EndElement);

        }

        /// <summary>
        /// Writes the DockType and Size attributes, then every item, then SelectedIndex as a
        /// property element if it has a local value; ReadXml reads the attributes and items back.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("DockType", this.DockType.ToString());
            if (DockType == DockTypeEnum.Column || DockType == DockTypeEnum.Row || DockType == DockTypeEnum.Tab)
            {
                // A pane hidden in column mode has Auto as its width, so its saved width is
                // written when there is one.
                GridLength size = (Size.GridUnitType == GridUnitType.Auto && SavedSize.GridUnitType != GridUnitType.Auto) ? SavedSize : Size;
                if (size.GridUnitType == GridUnitType.Auto)
                    writer.WriteAttributeString("Size", "Auto");
                else
                    writer.WriteAttributeString("Size", string.Format("{0}{1}", System.Xml.XmlConvert.ToString(size.Value), size.GridUnitType == GridUnitType.Star ? "*" : ""));
            }

            foreach (var item in Items)
            {
                // Items that implement IXmlSerializable go through XmlObjectWriter.Save; the rest are
                // written as XAML.
                if (item is IXmlSerializable)
                {
                    CalvaZa.Tools.XML.XmlObjectWriter.Save(item, writer);
                }
                else
                {
                    XamlDesignerSerializationManager xmlMan = new XamlDesignerSerializationManager(writer);
                    xmlMan.XamlWriterMode = XamlWriterMode.Expression;
                    XamlWriter.Save(item, xmlMan);
                }
            }

            // Only the SelectedIndex local value is written. Its element is named after the
            // runtime type, for example SplitterGrid.SelectedIndex.
            LocalValueEnumerator list = GetLocalValueEnumerator();
            while (list.MoveNext())
            {
                if (list.Current.Property.Name.Equals("SelectedIndex"))
                {
                    if (list.Current.Value is BindingExpression)
                    {
                        BindingExpression expression = list.Current.Value as BindingExpression;
                        Binding binding = expression.ParentBinding;

                        if (null != binding)
                        {
                            writer.WriteStartElement(string.Format("{0}.{1}", GetType().Name, list.Current.Property.Name));
                            XamlDesignerSerializationManager xmlMan = new XamlDesignerSerializationManager(writer);
                            xmlMan.XamlWriterMode = XamlWriterMode.Expression;
                            XamlWriter.Save(binding, xmlMan);
                            writer.WriteEndElement();
                        }
                    }
                    else if (list.Current.Value is MultiBindingExpression)
                    {
                        MultiBindingExpression expression = list.Current.Value as MultiBindingExpression;
                        MultiBinding binding = expression.ParentMultiBinding;

                        if (null != binding)
                        {
                            writer.WriteStartElement(string.Format("{0}.{1}", GetType().Name, list.Current.Property.Name));
                            XamlDesignerSerializationManager xmlMan = new XamlDesignerSerializationManager(writer);
                            xmlMan.XamlWriterMode = XamlWriterMode.Expression;
                            XamlWriter.Save(binding, xmlMan);
                            writer.WriteEndElement();
                        }
                    }
                    else if (list.Current.Value is Expression)
                    {
                        // A local value that is a resource reference is turned into its markup
                        // extension so XamlWriter can write it.
                        Expression expression = list.Current.Value as Expression;
                        ResourceReferenceExpressionConverter converter = new ResourceReferenceExpressionConverter();
                        MarkupExtension ext = converter.ConvertTo(expression, typeof(MarkupExtension)) as MarkupExtension;

                        writer.WriteStartElement(string.Format("{0}.{1}", GetType().Name, list.Current.Property.Name));
                        XamlDesignerSerializationManager xmlMan = new XamlDesignerSerializationManager(writer);
                        xmlMan.XamlWriterMode = XamlWriterMode.Expression;
                        XamlWriter.Save(ext, xmlMan);
                        writer.WriteEndElement();

                    }
                    else
                    {
                        EditorHelper.Register<BindingExpression, BindingConvertor>();

                        writer.WriteStartElement(string.Format("{0}.{1}", GetType().Name, list.Current.Property.Name));
                        XamlDesignerSerializationManager xmlMan = new XamlDesignerSerializationManager(writer);
                        xmlMan.XamlWriterMode = XamlWriterMode.Expression;
                        // A plain value XamlWriter cannot save is written as its ToString text, or
                        // as an empty string when it is null.
                        try
                        {
                            XamlWriter.Save(list.Current.Value, xmlMan);
                        }
                        catch
                        {
                            if (list.Current.Value != null)
                                writer.WriteString(list.Current.Value.ToString());
                            else
                                writer.WriteString("");
                        }
                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Nested SplitterGrid elements and any other element become items. The SelectedIndex
        /// property element is consumed through XmlObjectReader, so it is not added to Items.
        /// Subclasses can override this to handle more element names.
        /// </summary>
        protected virtual void ParseXmlElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "SplitterGrid":
                    Items.Add(XmlObjectReader.Load(reader.ReadSubtree()));
                    break;
                case "SplitterGrid.SelectedIndex":
                case "SelectedIndex":
                    object o1 = XmlObjectReader.Load(reader);
                    break;
                default:
                    if (reader.NodeType == XmlNodeType.Element)
                        Items.Add(XmlObjectReader.Load(reader.ReadSubtree()));
                    break;
            }
        }

        /// <summary>
        /// Matches only the simple type name, without the namespace, across every assembly loaded
        /// in the current AppDomain; it returns every match, so the result may be empty or hold
        /// several types.
        /// </summary>
        public static Type[] getTypeByName(string className)
        {
            List<Type> classList = new List<Type>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types = asm.GetTypes();
                for (int i = 0; i < types.Length; i++)
                {
                    if (types[i].Name == className)
                    {
                        classList.Add(types[i]);
                    }
                }
            }
            return classList.ToArray();
        }



#endregion

        /// <summary>
        /// True when dp has any local value on d, including a binding or an explicit null, which a
        /// plain read of the value cannot tell apart from the default.
        /// </summary>
        private static bool IfSetLocalValue(DependencyObject d, DependencyProperty dp)
        {
            LocalValueEnumerator list = d.GetLocalValueEnumerator();
            while (list.MoveNext())
            {
                if (list.Current.Property == dp)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
