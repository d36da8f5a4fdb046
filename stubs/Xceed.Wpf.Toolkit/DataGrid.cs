// Stand-in for Xceed.Wpf.DataGrid: a grid on WPF's own DataGrid whose columns are given as
// Xceed columns (field name, title, width limits, cell template and a display binding through a
// converter), the context that leads from an element back to its grid, the column manager row
// and its fixed cell panel.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridBindingInfo
    {
        public PropertyPath Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    public abstract class ColumnBase
    {
        public string FieldName { get; set; }
        public object Title { get; set; }
        public double MinWidth { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public DataTemplate CellContentTemplate { get; set; }
    }

    public class Column : ColumnBase
    {
        public DataGridBindingInfo DisplayMemberBindingInfo { get; set; }
    }

    public class DataGridContext
    {
        internal DataGridContext(DataGridControl dataGridControl)
        {
            DataGridControl = dataGridControl;
        }

        public DataGridControl DataGridControl { get; }
    }

    /// <summary>
    /// Shows its items with one cell per column: the cell's content is the item through the
    /// column's display binding, drawn with the column's cell template.
    /// </summary>
    public class DataGridControl : System.Windows.Controls.DataGrid
    {
        private readonly DataGridContext _context;

        public DataGridControl()
        {
            _context = new DataGridContext(this);
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            Columns.CollectionChanged += OnColumnsChanged;
        }

        public new ObservableCollection<ColumnBase> Columns { get; } = new ObservableCollection<ColumnBase>();

        /// <summary>
        /// The context of the grid that holds the element; null outside a grid.
        /// </summary>
        public static DataGridContext GetDataGridContext(DependencyObject element)
        {
            for (var node = element; node != null; node = VisualTreeHelper.GetParent(node) ?? LogicalTreeHelper.GetParent(node))
                if (node is DataGridControl grid)
                    return grid._context;
            return null;
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.Columns.Clear();
            foreach (var column in Columns)
                base.Columns.Add(CreateColumn(column));
        }

        private static DataGridColumn CreateColumn(ColumnBase column)
        {
            var info = (column as Column)?.DisplayMemberBindingInfo;
            var content = new Binding { Path = info?.Path ?? new PropertyPath("."), Converter = info?.Converter, ConverterParameter = info?.ConverterParameter };
            var cell = new FrameworkElementFactory(typeof(ContentPresenter));
            cell.SetBinding(ContentPresenter.ContentProperty, content);
            cell.SetValue(ContentPresenter.ContentTemplateProperty, column.CellContentTemplate);
            return new DataGridTemplateColumn
            {
                Header = column.Title,
                MinWidth = column.MinWidth,
                MaxWidth = column.MaxWidth,
                CellTemplate = new DataTemplate { VisualTree = cell },
            };
        }
    }

    /// <summary>
    /// The header row of a grid; its template holds the cells in a part named PART_CellsHost.
    /// </summary>
    public class ColumnManagerRow : Control
    {
    }

    public class DataGridInternalException : Exception
    {
        public DataGridInternalException(string message) : base(message) { }
    }
}

namespace Xceed.Wpf.DataGrid.Views
{
    /// <summary>
    /// The panel that lays out a row's cells side by side.
    /// </summary>
    public class FixedCellPanel : StackPanel
    {
        public FixedCellPanel()
        {
            Orientation = Orientation.Horizontal;
        }
    }
}
