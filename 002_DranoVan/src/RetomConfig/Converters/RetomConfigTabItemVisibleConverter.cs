/*
 * Shows a tab only when the bound RetomConfigTabContent flags share a bit with the flags named in
 * the converter parameter. Any other value, or an unparsable parameter, collapses it.
 */
using DranoVan.RetomConfig.View;
using DranoVan.Windows.Base;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DranoVan.RetomConfig.Converters
{
    [ValueConversion(typeof(RetomConfigTabContent), typeof(Visibility))]
    internal class RetomConfigTabItemVisibleConverter : ConvertorBase<RetomConfigTabItemVisibleConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is RetomConfigTabContent))
                return Visibility.Collapsed;

            RetomConfigTabContent tabToControl;

            // Enum.TryParse also accepts comma-separated member names, so one tab can be listed
            // for several contents and is shown when the data holds any of them.
            if (!Enum.TryParse(parameter.ToString(), out tabToControl))
                return Visibility.Collapsed;

            var tabFromData = (RetomConfigTabContent)value;
            return ((tabToControl & tabFromData) > 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
