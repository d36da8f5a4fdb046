using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DranoVan.DockingControl
{
    /// <summary>
    /// Gives a type a TypeConverter at run time, so that XamlWriter writes values of that type
    /// through it.
    /// </summary>
    public static class EditorHelper
    {
        private static readonly HashSet<Type> _registered = new HashSet<Type>();

        public static void Register<T, TC>()
        {
            lock (_registered)
            {
                if (_registered.Add(typeof(T)))
                    TypeDescriptor.AddAttributes(typeof(T), new TypeConverterAttribute(typeof(TC)));
            }
        }
    }

    /// <summary>
    /// Lets XamlWriter write a binding held as a local value as the Binding markup it came from.
    /// </summary>
    public class BindingConvertor : ExpressionConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(MarkupExtension) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(MarkupExtension) && value is BindingExpression expression)
                return expression.ParentBinding;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
