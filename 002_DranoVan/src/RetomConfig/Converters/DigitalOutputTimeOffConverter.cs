/*
 * Two-way multi-converter that shows a digital output's switch-off time as delay plus duration,
 * and splits an edited off time back into the two. Convert remembers the delay so that ConvertBack
 * can keep it fixed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DranoVan.RetomConfig.Converters
{
    internal class DigitalOutputTimeOffConverter : Freezable, IMultiValueConverter
    {
        private double _delay = 0.0;

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.Count() == 2 &&
                value[0] != null &&
                value[1] != null &&
                value[0] != DependencyProperty.UnsetValue &&
                value[1] != DependencyProperty.UnsetValue)
            {
                _delay = (double)value[0];

                return (double)value[0] + (double)value[1];
            }
            else return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
           // Example: delay 2 and duration 3 show as 5. Entering 7 returns {2, 5}, so only the
           // duration changes.
           return new object[] { _delay, (double)value - _delay };
        }

        protected override Freezable CreateInstanceCore()
        {
            return new DigitalOutputTimeOffConverter();
        }
    }
}
