/*
 * Maps a RetomTypeEnum to its valid SN bounds from GetMinValidSN and GetMaxValidSN; other values
 * pass through unchanged.
 */
using System;
using System.Globalization;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;

namespace DranoVan.RetomConfig.Converters.AddNewRetomWizard
{
    public class RetomTypeValidRangeSNConverter : ConvertorBase
    {
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value is RetomTypeEnum)
            {
                // A non-string or empty parameter yields a (min, max) tuple. "min" or "max", in
                // any letter case, yields just that int, and any other string yields null.
                string strp = parameter as String;
                if (String.IsNullOrEmpty(strp))
                    return new Tuple<int, int>(((RetomTypeEnum)value).GetMinValidSN(), ((RetomTypeEnum)value).GetMaxValidSN());
                else if (strp.ToLower().Equals("min"))
                    return ((RetomTypeEnum)value).GetMinValidSN();
                else if (strp.ToLower().Equals("max"))
                    return ((RetomTypeEnum)value).GetMaxValidSN();
                else
                    return null;
            }
            else
                return value;
        }
    }
}
