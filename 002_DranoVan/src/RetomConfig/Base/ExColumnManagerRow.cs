/*
 * Column manager row for an Xceed DataGrid that, once its template is applied, throws
 * DataGridInternalException if it has no grid context or no grid control. It then keeps the
 * template part "PART_CellsHost" and passes it on only when it is a FixedCellPanel.
 */
using RetDriver.Info;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;

namespace DranoVan.RetomConfig.Base
{
    public class ExColumnManagerRow : ColumnManagerRow
    {
        private Panel m_cellsHostPanel = null;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            DataGridContext dataGridContext = DataGridControl.GetDataGridContext(this);

            if (dataGridContext == null)
                throw new DataGridInternalException("DataGridContext is null for Row.");

            DataGridControl dataGridControl = dataGridContext.DataGridControl;

            if (dataGridControl == null)
                throw new DataGridInternalException("DataGridControl is null for Row.");


            // The as-cast gives null when the part is missing or is not a Panel, and the
            // FixedCellPanel test below then skips the preparation.
            m_cellsHostPanel = this.GetTemplateChild("PART_CellsHost") as Panel;

            if (m_cellsHostPanel is FixedCellPanel)
            {
                PrepareCellsHost(dataGridContext);
            }
        }

        private void PrepareCellsHost(DataGridContext dataGridContext)
        {
            FixedCellPanel cellsHost = m_cellsHostPanel as FixedCellPanel;

            if (cellsHost == null || dataGridContext == null)
                return;
        }
    }
}
