/*
 * Returns true when the bound item is CollectionView.NewItemPlaceholder, the sentinel object a
 * DataGrid puts in its blank add-new row. ConvertBack is handed to the base class.
 */
using DranoVan.Windows.Base;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DranoVan.RetomConfig.Converters
{
    [ValueConversion(typeof(object), typeof(bool))]
    internal class IsNewItemPlaceholder : ConvertorBase<IsNewItemPlaceholder>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == CollectionView.NewItemPlaceholder;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
