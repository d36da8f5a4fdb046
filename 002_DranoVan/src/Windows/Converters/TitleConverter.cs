using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DranoVan.Windows.Converters
{
    /// <summary>
    /// Builds the main window's title from the file name, the title resource, the master flag
    /// and the advanced mode: "Title - File", with "(read only)" when another program holds the
    /// device and "[advanced]" in advanced mode.
    /// </summary>
    public class TitleConverter : DependencyObject, IMultiValueConverter
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(TitleConverter), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty IsMasterProperty = DependencyProperty.Register("IsMaster", typeof(bool), typeof(TitleConverter), new PropertyMetadata(true));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsMaster
        {
            get => (bool)GetValue(IsMasterProperty);
            set => SetValue(IsMasterProperty, value);
        }

        public Window MainWindow { get; set; }

        /// <summary>
        /// values: file name, title, is master, is advanced mode.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string fileName = values.Length > 0 ? values[0] as string : null;
            string title = values.Length > 1 ? values[1] as string : null;
            if (string.IsNullOrEmpty(title))
                title = Title;
            string result = string.IsNullOrEmpty(fileName) ? title : string.Format("{0} - {1}", title, fileName);
            if (values.Length > 2 && values[2] is bool isMaster && !isMaster)
                result += " (read only)";
            if (values.Length > 3 && values[3] is bool isAdvanced && isAdvanced)
                result += " [advanced]";
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
