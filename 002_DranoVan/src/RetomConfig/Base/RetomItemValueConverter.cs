/*
 * Wraps the bound value, the converter parameter and the current IsAdvancedMode flag into a
 * three-item Tuple for a cell template.
 */
using DranoVan.Windows.Base;
using System;
using System.Globalization;

namespace DranoVan.RetomConfig.Base
{
    public   class RetomItemValueConverter : ConvertorBase
    {
        public bool IsAdvancedMode { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Tuple.Create(value, parameter,(object)IsAdvancedMode);
        }
    }
}
