/*
 * Passes the selected tab content through unchanged. On the way back it turns a null into
 * RetomConfigTabContent.RetomConfig, so a cleared selection falls back to that tab.
 */
using RetDriver.Info.Base;
using RetDriver.Info.Enums;
using DranoVan.RetomConfig.View;
using DranoVan.Windows.Base;
using System;
using System.Globalization;

namespace DranoVan.RetomConfig.Converters
{
    internal class TabItemConverter : ConvertorBase<TabItemConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null && !(value is RetomConfigTabContent))
                return RetomConfigTabContent.RetomConfig;


            // A non-null value must already be a RetomConfigTabContent for this cast.
            return (RetomConfigTabContent)value;
        }
    }
}
