/*
 * Returns the first element of an IList-valued binding, or null when the value is not an IList or
 * the list is empty.
 */
using System;
using System.Collections;
using RetDriver.Info;
using DranoVan.Windows.Base;

namespace DranoVan.RetomConfig.Converters.AnalogInputsConverters
{
    public class FirstItemCollectionConverter : ConvertorBase
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var list = value as IList;
            if (list != null && list.Count > 0)
                return list[0];
            return null;
        }
    }
}
