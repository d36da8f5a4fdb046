/*
 * Shows a Retom serial number as text, with negative numbers shown as an empty string. Non-integer
 * values pass through unchanged.
 */
using System;
using System.Globalization;
using RetDriver.Info;
using DranoVan.Windows.Base;

namespace DranoVan.RetomConfig.Converters
{
    public class RetomSNConverter : ChainConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(!(value is Int32))
                return value;
            var intSN = (Int32) value;
            return intSN < 0 ? "": intSN.ToString() ;
        }
    }
}
