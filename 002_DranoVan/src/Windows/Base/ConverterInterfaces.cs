/*
 * Contracts for converters: a case pairing a key, its type and a value; a converter with a post
 * converter and its own parameter; one with directly callable inline conversion methods; and a
 * switch converter holding cases, a default and a type mode flag.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DranoVan.Windows.Base
{
    /// <summary>
    /// ICase and ISwitchConverter also exist in DranoVan.Windows.Converters as separate types;
    /// the namespace decides which one is implemented.
    /// </summary>
    public interface ICase
    {
        object Key { get; set; }
        object Value { get; set; }
        Type KeyType { get; set; }
    }

    public interface ICompositeConverter : IValueConverter
    {
        IValueConverter PostConverter { get; set; }
        object PostConverterParameter { get; set; }
    }

    public interface IInlineConverter : IValueConverter
    {
        object InlineConvert(object value, Type targetType, object parameter, CultureInfo culture);
        object InlineConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface ISwitchConverter : IValueConverter
    {
        CaseSet Cases { get; }
        object Default { get; set; }
        bool TypeMode { get; set; }
    }
}
