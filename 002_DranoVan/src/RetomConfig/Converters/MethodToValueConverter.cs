/*
 * Calls the public parameterless method named by the converter parameter on the bound object and
 * shows its result; for example, parameter "ToString" shows the object's text. A null value, a
 * missing name or a missing method returns the value unchanged.
 */
using DranoVan.Windows.Base;
using System;
using System.Globalization;
using System.Reflection;

namespace DranoVan.RetomConfig.Converters
{
    internal class MethodToValueConverter : ConvertorBase<MethodToValueConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string method_name = parameter as string;
            if (value == null || method_name == null)
                return value;
            MethodInfo tMethod = value.GetType().GetMethod(method_name, new Type[] {});
            if(tMethod == null)
                return value;
            return tMethod.Invoke(value, new object[] { });
        }
    }
}
