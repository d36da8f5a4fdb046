using System.Collections.ObjectModel;

namespace DranoVan.RetomConfig.Base
{
    /// <summary>
    /// The mapped values of a channel table, one per row and column.
    /// </summary>
    public class MappedValueCollection : ObservableCollection<MappedValue>
    {
    }
}
