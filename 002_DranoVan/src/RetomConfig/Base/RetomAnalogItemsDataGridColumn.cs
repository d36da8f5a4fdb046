using RetDriver.Info;
using RetDriver.Info.Base;
using Xceed.Wpf.DataGrid;

namespace DranoVan.RetomConfig.Base
{
    /// <summary>
    /// Аттоциированный столбец Таблицы аналоговых выходов
    /// предназначен для обеспечения доступа
    /// </summary>
    internal class RetomAnalogItemsDataGridColumn : Column
    {
        /// <summary>
        /// The Retom and channel this column shows; both are set from code in the same assembly.
        /// </summary>
        internal Retom Retom { set; get; }
        internal IAnalogInfo Chanel { set; get; }
    }
}
