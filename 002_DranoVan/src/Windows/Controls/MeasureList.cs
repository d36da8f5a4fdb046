/*
 * Observable collection of MeasuringNode items, adding nothing of its own.
 */
using System.Collections.ObjectModel;

namespace DranoVan.Windows.Controls
{
    public class MeasureList : ObservableCollection<MeasuringNode>
    {
        public MeasureList()
        {
        }
    }
}
