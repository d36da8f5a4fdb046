/*
 * Base TypeConverters that convert only between strings and a value type chosen by the subclass,
 * which supplies the two text hooks. A null from either hook becomes DependencyProperty.UnsetValue
 * instead of null, and ConvertionHelper treats that marker as a failed conversion. The generic
 * subclass narrows the object-based hooks to T and seals them.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace Dynamics.Frameworks.Relay.ComponentModel
{
    public abstract class TextGenericTypeConverter<T> : TextTypeConverter where T : class
    {
        #region Methods

        protected abstract T ConvertGenericFromText(string stringValue);

        protected abstract string ConvertGenericToText(T value);

        #region TextTypeConverter

        protected sealed override object ConvertFromText(string stringValue)
        {
            return this.ConvertGenericFromText(stringValue);
        }

        /// <summary>
        /// A value that is not a T, including null, yields null here and therefore UnsetValue from
        /// ConvertTo.
        /// </summary>
        protected sealed override string ConvertToText(object value)
        {
            return value is T
                       ? this.ConvertGenericToText((T)value)
                       : null;
        }

        #endregion

        #endregion
    }
    public abstract class TextTypeConverter : TypeConverter
    {
        #region Methods

        protected abstract object ConvertFromText(string stringValue);

        protected abstract string ConvertToText(object value);

        #region TypeConverter

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string)
                || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Non-string input goes to the base implementation, which throws NotSupportedException for
        /// most source types.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var stringValue = value as string;

            return stringValue == null
                       ? base.ConvertFrom(context, culture, value)
                       : (this.ConvertFromText(stringValue) ?? DependencyProperty.UnsetValue);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string)
                || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// For non-string targets a null value yields UnsetValue without reaching the base
        /// converter; other values go to the base implementation.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return destinationType == typeof(string)
                       ? (this.ConvertToText(value) ?? DependencyProperty.UnsetValue)
                       : (value == null ? DependencyProperty.UnsetValue : base.ConvertTo(context, culture, value, destinationType));
        }

        #endregion

        #endregion
    }
}
