/*
 * Picks the visibility of two alternative editors for one value. A value containing a comma shows
 * the "Combo" editor and hides the "Text" one, and any other value does the reverse. A null value
 * or parameter, or any other parameter string, gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DradaFen
{
    public class ParamVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                          CultureInfo culture)
        {
            if (value == null || parameter == null) return Visibility.Collapsed;
            string str = value.ToString();
            if (value.ToString().IndexOf(',') > -1)
            {
                if (parameter.ToString() == "Combo") return Visibility.Visible;
                if (parameter.ToString() == "Text") return Visibility.Collapsed;
            }
            else
            {
                if (parameter.ToString() == "Combo") return Visibility.Collapsed;
                if (parameter.ToString() == "Text") return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            // One-way binding only.
            throw new NotSupportedException();
        }
    }
}
