using System;
using RetDriver.Info;
using DranoVan.Windows.Base;
using System.Globalization;

namespace DranoVan.RetomConfig.Converters.AddNewRetomWizard
{
    internal class IsRetomSelectedConverter : ConvertorBase
    {
        /// <summary>
        /// Проверяет выбран(true) или не выбран(false) нужный РЭТОМ
        /// </summary>
        public override object Convert(object value, System.Type targetType,
            object parameter, CultureInfo culture)
        {
            // Проверка нулевого указателя
            return value != null;
        }
    }
}
