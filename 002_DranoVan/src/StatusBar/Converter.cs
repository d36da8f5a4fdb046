/*
 * Three one-way WPF converters each turn a bound AnalogChanelStatusEnum status into a bool for one
 * status-bar indicator: tests running, overload or fault. Each Convert tests a single flag and
 * ignores the rest of the status. Each ConvertBack always throws, so these converters work only in
 * OneWay bindings.
 */
using RetDriver.Info.Base;
using DranoVan.StatusBar.ViewModel;
using DranoVan.Windows.Base;
using System;
using System.Windows.Data;
using System.Windows.Resources;
using System.Windows.Controls;

namespace DranoVan.StatusBar
{
    /// <summary>
    /// класс конвертации значения "текущего индикатора состояния" в установку индикатора "Испытания выполняются"
    /// </summary>
    [ValueConversion(typeof(AnalogChanelStatusEnum), typeof(bool))]
    public class IsRunConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing cast: a null or non-enum value, such as an unset binding value, throws here
            // instead of returning false.
            var status = (AnalogChanelStatusEnum)value;

            // Masking keeps only the IsRun bits, so other flags do not matter; for example, a
            // status of IsRun combined with IsFault still yields true here.
            return (status & AnalogChanelStatusEnum.IsRun) == AnalogChanelStatusEnum.IsRun;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any binding that writes back, whether TwoWay or OneWayToSource, hits this exception
            // on its first update from the target.
            throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
        }
    }

    /// <summary>
    /// класс конвертации значения "текущего индикатора состояния" в установку индикатора перегрузки
    /// </summary>
    [ValueConversion(typeof(AnalogChanelStatusEnum), typeof(bool))]
    public class IsOverloadConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var status = (AnalogChanelStatusEnum)value;

            // Same mask test as IsRunConverter, applied to IsOverload; run or fault bits in the
            // status do not change the result.
            return (status & AnalogChanelStatusEnum.IsOverload) == AnalogChanelStatusEnum.IsOverload;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Writing back is not supported; this throws on every call.
            throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
        }
    }


    /// <summary>
    /// класс конвертации значения "текущего индикатора состояния" в установку индикатора неисправности
    /// </summary>
    [ValueConversion(typeof(AnalogChanelStatusEnum), typeof(bool))]
    public class IsFaultConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var status = (AnalogChanelStatusEnum)value;

            // Mask test for IsFault alone; the result is true whenever that flag is present,
            // whatever else is set.
            return (status & AnalogChanelStatusEnum.IsFault) == AnalogChanelStatusEnum.IsFault;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
        }
    }
}
