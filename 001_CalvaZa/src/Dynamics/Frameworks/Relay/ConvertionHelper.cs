/*
 * Converts values between types and to and from text, using ProjectCulture.Invariant whenever no
 * culture is passed. Most paths funnel into the nested Convertion<T>, which tries a type match,
 * null handling, IConvertible parsing or Convert.ChangeType, and finally TypeConverters of the
 * target or source type. Converters come from GetTypeConverter, whose dictionary is shared by all
 * callers under a lock. A DependencyProperty.UnsetValue result counts as failure, matching what
 * TextTypeConverter returns when it cannot convert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Xml.Linq;
using Dynamics.Frameworks.Relay.Globalization;

namespace Dynamics.Frameworks.Relay
{
    public static class ConvertionHelper
    {
        /// <summary>
        /// Converters keyed by type; entries are added once and never removed or replaced.
        /// </summary>
        private static readonly Dictionary<Type, TypeConverter> converters = new Dictionary<Type, TypeConverter>();

        /// <summary>
        /// The lookup and insert run under one lock, so concurrent first calls for a type store a
        /// single entry. The first converter found is reused for the life of the process, so
        /// converters attached to the type through TypeDescriptor later are not picked up.
        /// </summary>
        public static TypeConverter GetTypeConverter(this Type type)
        {
            TypeConverter converter;

            lock (converters)
            {
                if (!converters.TryGetValue(type, out converter))
                {
                    converter = TypeDescriptor.GetConverter(type);
                    converters[type] = converter;
                }
            }

            return converter;
        }

        /// <summary>
        /// Whitespace, sign, decimal point, thousands and exponent are allowed, so " -1.5e3 "
        /// yields -1500 under the default culture.
        /// </summary>
        public static bool TryConvertToDouble(this string value, out double convertedValue, CultureInfo culture = null)
        {
            var style = NumberStyles.AllowLeadingWhite
                        | NumberStyles.AllowTrailingWhite
                        | NumberStyles.AllowLeadingSign
                        | NumberStyles.AllowDecimalPoint
                        | NumberStyles.AllowThousands
                        | NumberStyles.AllowExponent;

            if (double.TryParse(value, style, culture ?? ProjectCulture.Invariant, out convertedValue))
                return true;

            // If parsing fails, the text is compared exactly with what ConvertToString(double)
            // prints for double.MinValue and double.MaxValue. Those two limits, as written by this
            // class, therefore map back to the exact values even when TryParse rejects the text.
            if (value == ConvertToString(double.MinValue, culture: culture ?? ProjectCulture.Invariant))
            {
                convertedValue = double.MinValue;
                return true;
            }

            if (value == ConvertToString(double.MaxValue, culture: culture ?? ProjectCulture.Invariant))
            {
                convertedValue = double.MaxValue;
                return true;
            }

            convertedValue = default(double);
            return false;
        }

        /// <summary>
        /// Only NumberStyles.Integer applies here, so "1.0" fails, while Convertion&lt;int&gt; with
        /// its wider style accepts it.
        /// </summary>
        public static bool TryConvertToInt(this string value, out int convertedValue, CultureInfo culture = null)
        {
            if (int.TryParse(value, NumberStyles.Integer, culture ?? ProjectCulture.Invariant, out convertedValue))
                return true;

            convertedValue = default(int);
            return false;
        }

        /// <summary>
        /// On failure, and without throwOnError, the value Try left in the output is returned. With
        /// throwOnError an ArgumentException without a message is thrown.
        /// </summary>
        public static T ConvertTo<T>(this object value, bool throwOnError = false, CultureInfo culture = null)
        {
            T converted;

            if (!Convertion<T>.Try(value, out converted, culture) && throwOnError)
                throw new ArgumentException();

            return converted;
        }

        /// <summary>
        /// Overload resolution picks this when the argument's static type is already T, so the
        /// value comes back untouched.
        /// </summary>
        public static T ConvertTo<T>(this T value, bool throwOnError = false, CultureInfo culture = null)
        {
            return value;
        }

        public static string ConvertToString(this object value, bool throwOnError = false, CultureInfo culture = null)
        {
            string converted;

            if (!TryConvertToString(value, out converted, culture) && throwOnError)
                throw new ArgumentException();

            return converted;
        }

        /// <summary>
        /// Uses the culture's default format, not the "r" format that TryConvertToString applies to
        /// boxed doubles, so the two can give different text for one value. The double-limit checks
        /// compare against this exact output.
        /// </summary>
        public static string ConvertToString(this double value, bool throwOnError = false, CultureInfo culture = null)
        {
            return value.ToString(culture ?? ProjectCulture.Invariant);
        }

        public static string ConvertToString(this bool value, bool throwOnError = false, CultureInfo culture = null)
        {
            return value.ToString(culture ?? ProjectCulture.Invariant);
        }

        public static string ConvertToString(this string value, bool throwOnError = false, CultureInfo culture = null)
        {
            return value;
        }

        public static XElement ConvertToXElement(this object value, bool throwOnError = false, CultureInfo culture = null)
        {
            XElement converted;

            if (!TryConvertToXElement(value, out converted, culture) && throwOnError)
                throw new ArgumentException();

            return converted;
        }

        public static XElement ConvertToXElement(this XElement value, bool throwOnError = false, CultureInfo culture = null)
        {
            return value;
        }

        public static bool TryConvert<T>(object value, out T convertedValue, CultureInfo culture = null)
        {
            return Convertion<T>.Try(value, out convertedValue, culture);
        }

        public static bool TryConvert<T>(T value, out T convertedValue, CultureInfo culture = null)
        {
            convertedValue = value;
            return true;
        }

        /// <summary>
        /// Cases are checked in order: null or string pass through (null counts as success),
        /// double, other IConvertible values, then the type's TypeConverter.
        /// </summary>
        public static bool TryConvertToString(object value, out string converted, CultureInfo culture = null)
        {
            if (value == null || value is string)
            {
                converted = value as string;
                return true;
            }

            // "r" produces text that parses back to the same double.
            if (value is double)
            {
                converted = ((double)value).ToString("r", culture ?? ProjectCulture.Invariant);
                return true;
            }

            // An exception from Convert.ToString is reported as failure; IConvertible values never
            // reach the TypeConverter step.
            if (value is IConvertible)
            {
                try
                {
                    converted = Convert.ToString(value, culture ?? ProjectCulture.Invariant);
                    return true;
                }
                catch
                {
                    converted = null;
                    return false;
                }
            }

            // Types without their own converter get the base TypeConverter, whose string
            // conversion returns the value's ToString() text.
            var valueType = value.GetType();
            var valueTypeConverter = valueType.GetTypeConverter();
            if (valueTypeConverter.CanConvertTo(typeof(string)))
            {
                try
                {
                    // ConvertToString casts the converter's result to string. A converter
                    // answering UnsetValue, as TextTypeConverter does when ConvertToText gives
                    // null, therefore throws here, and the empty catch turns that into false.
                    var cv = valueTypeConverter.ConvertToString(null, culture ?? ProjectCulture.Invariant, value);
                    if (cv != DependencyProperty.UnsetValue)
                    {
                        converted = cv as string;
                        return true;
                    }
                }
                catch
                { }
            }

            converted = null;
            return false;
        }

        public static bool TryConvertToString(string value, out string converted, CultureInfo culture = null)
        {
            converted = value;
            return true;
        }

        /// <summary>
        /// Unlike the string path, ConvertTo is called directly, so an UnsetValue answer is caught
        /// by the check below. A converter returning some other non-XElement object still reports
        /// success with a null element.
        /// </summary>
        public static bool TryConvertToXElement(object value, out XElement converted, CultureInfo culture = null)
        {
            if (value == null || value is XElement)
            {
                converted = value as XElement;
                return true;
            }

            var valueType = value.GetType();
            var valueTypeConverter = valueType.GetTypeConverter();
            if (valueTypeConverter.CanConvertTo(typeof(XElement)))
            {
                try
                {
                    var cv = valueTypeConverter.ConvertTo(null, culture ?? ProjectCulture.Invariant, value, typeof(XElement));
                    if (cv != DependencyProperty.UnsetValue)
                    {
                        converted = cv as XElement;
                        return true;
                    }
                }
                catch
                { }
            }

            converted = null;
            return false;
        }

        public static bool TryConvertToXElement(XElement value, out XElement converted, CultureInfo culture = null)
        {
            converted = value;
            return true;
        }

        /// <summary>
        /// Runtime-typed form of Convertion&lt;T&gt;.Try. The Convertion&lt;object&gt; helpers get
        /// cached set to false, so they examine the passed type rather than the facts cached for
        /// object.
        /// </summary>
        public static bool TryConvertType(Type type, object value, out object convertedValue, CultureInfo culture = null)
        {
            // Success depends on whether the type accepts null: for int the result is 0 and false,
            // for int? or string it is null and true.
            if (value == null)
            {
                convertedValue = type.GetDefault();
                return type.IsNullable();
            }

            // Steps run in order: identical type, IConvertible, assignability, TypeConverter. An
            // int 5 requested as long becomes 5L through Convert.ChangeType. A target of object
            // has TypeCode.Object and fails the IConvertible step, so the assignability check
            // handles it.
            var valueType = value.GetType();

            // значение конвертировать не нужно, т.к. типы значения и требования идентичны
            if (type == valueType)
            {
                convertedValue = value;
                return true;
            }

            // попробуем конвертацию через IConvertible
            if (value is IConvertible && Convertion<object>.TryAsConvertible(type, value, out convertedValue, culture, false))
                return true;

            // если значение может быть назначено требуемому типу, то и подставим его ;)
            if (type.IsAssignableFrom(valueType))
            {
                convertedValue = value;
                return true;
            }

            // попробуем явно назначить конвертацию через TypeConverter
            if (Convertion<object>.TryFromTypeConverter(type, value, out convertedValue, culture, false))
                return true;


            // convertedValue here holds the target's default, as set by TryFromTypeConverter.
            return false;
        }


        /// <summary>
        /// The static readonly fields are computed once per closed T, so repeated conversions to
        /// the same T skip reflection and converter lookup.
        /// </summary>
        public static class Convertion<T>
        {
            private static readonly Type baseType = typeof(T);
            private static readonly bool isEnum = baseType.IsEnum;
            private static readonly bool isNullable = baseType.IsNullable();
            private static readonly TypeCode typeCode = Type.GetTypeCode(baseType);
            private static readonly TypeConverter typeConverter = baseType.GetTypeConverter();
            /// <summary>
            /// This style applies to integral targets too, so "42.0" parses as 42 while "42.5"
            /// fails.
            /// </summary>
            private static readonly NumberStyles style = NumberStyles.AllowLeadingWhite
                                                         | NumberStyles.AllowTrailingWhite
                                                         | NumberStyles.AllowLeadingSign
                                                         | NumberStyles.AllowDecimalPoint
                                                         | NumberStyles.AllowThousands
                                                         | NumberStyles.AllowExponent;

            public static bool Try(object value, out T convertedValue, CultureInfo culture = null)
            {
                // A boxed int also passes this test when T is int?, so nullable targets take
                // underlying values directly.
                if (value is T)
                {
                    convertedValue = (T)value;
                    return true;
                }

                // Null succeeds only for reference and Nullable<> types: Convertion<string> gives
                // true, Convertion<int> gives false with 0.
                if (value == null)
                {
                    convertedValue = default(T);
                    return isNullable;
                }

                object convertedObjectValue;
                // If the IConvertible step fails, the converter step still runs. A string for
                // int?, whose TypeCode is Object, is therefore parsed by that nullable type's
                // converter.
                var result = (value is IConvertible && TryAsConvertible(baseType, value, out convertedObjectValue, culture))
                             || TryFromTypeConverter(baseType, value, out convertedObjectValue, culture);

                convertedValue = (T)convertedObjectValue;
                return result;
            }

            /// <summary>
            /// The cached flag chooses between the facts precomputed for T and facts read from
            /// type. With cached true the type must be typeof(T), as Try passes it.
            /// </summary>
            public static bool TryAsConvertible(Type type, object value, out object convertedValue, CultureInfo culture = null, bool cached = true)
            {
                // поиск Enum.Parse для строк
                if (cached ? isEnum : type.IsEnum)
                {
                    // Enum.Parse accepts member names, comma-separated flag names or numeric text.
                    // Enum.ToObject accepts integral values. Any exception, such as an unknown
                    // name or a double value, gives false.
                    try
                    {
                        var strValue = value as string;
                        convertedValue = strValue != null
                                             ? Enum.Parse(type, strValue)
                                             : Enum.ToObject(type, value);
                        return true;
                    }
                    catch
                    {
                        convertedValue = null;
                        return false;
                    }
                }

                // Nullable<>, structs and classes have TypeCode.Object and end in false, leaving
                // them to the TypeConverter step.
                var convertibleTypeCode = cached ? typeCode : Type.GetTypeCode(type);
                if (convertibleTypeCode != TypeCode.Object)
                {
                    // кастомный парсинг для строк - примитивы
                    var strValue = value as string;
                    // Strings are parsed here rather than by ChangeType so the number style and
                    // default culture apply. A failed parse returns false at once.
                    if (strValue != null)
                    {
                        bool success;
                        var deCulture = culture ?? ProjectCulture.Invariant;
                        switch (convertibleTypeCode)
                        {
                            // bool.TryParse ignores the culture and accepts "True" or "False" in
                            // any letter case.
                            case TypeCode.Boolean:
                                bool boolValue;
                                success = bool.TryParse(strValue, out boolValue);
                                convertedValue = (T)(object)boolValue;
                                return success;
                            case TypeCode.Char:
                                char charValue;
                                success = char.TryParse(strValue, out charValue);
                                convertedValue = (T)(object)charValue;
                                return success;
                            case TypeCode.SByte:
                                sbyte sbyteValue;
                                success = sbyte.TryParse(strValue, style, deCulture, out sbyteValue);
                                convertedValue = (T)(object)sbyteValue;
                                return success;
                            case TypeCode.Byte:
                                byte byteValue;
                                success = byte.TryParse(strValue, style, deCulture, out byteValue);
                                convertedValue = (T)(object)byteValue;
                                return success;
                            case TypeCode.Int16:
                                short int16Value;
                                success = short.TryParse(strValue, style, deCulture, out int16Value);
                                convertedValue = (T)(object)int16Value;
                                return success;
                            case TypeCode.UInt16:
                                ushort uint16Value;
                                success = ushort.TryParse(strValue, style, deCulture, out uint16Value);
                                convertedValue = (T)(object)uint16Value;
                                return success;
                            case TypeCode.Int32:
                                int int32Value;
                                success = int.TryParse(strValue, style, deCulture, out int32Value);
                                convertedValue = (T)(object)int32Value;
                                return success;
                            case TypeCode.UInt32:
                                uint uint32Value;
                                success = uint.TryParse(strValue, style, deCulture, out uint32Value);
                                convertedValue = (T)(object)uint32Value;
                                return success;
                            case TypeCode.Int64:
                                long int64Value;
                                success = long.TryParse(strValue, style, deCulture, out int64Value);
                                convertedValue = (T)(object)int64Value;
                                return success;
                            case TypeCode.UInt64:
                                ulong uint64Value;
                                success = ulong.TryParse(strValue, style, deCulture, out uint64Value);
                                convertedValue = (T)(object)uint64Value;
                                return success;
                            case TypeCode.Single:
                                float floatValue;
                                success = float.TryParse(strValue, style, deCulture, out floatValue);
                                convertedValue = (T)(object)floatValue;
                                return success;
                            case TypeCode.Double:
                                double doubleValue;
                                success = double.TryParse(strValue, style, deCulture, out doubleValue);
                                convertedValue = (T)(object)doubleValue;
                                return success;
                            case TypeCode.Decimal:
                                decimal decimalValue;
                                success = decimal.TryParse(strValue, style, deCulture, out decimalValue);
                                convertedValue = (T)(object)decimalValue;
                                return success;
                            case TypeCode.DateTime:
                                DateTime datetimeValue;
                                success = DateTime.TryParse(strValue, deCulture, DateTimeStyles.None, out datetimeValue);
                                convertedValue = (T)(object)datetimeValue;
                                return success;
                            // Codes such as String or DBNull have no parser here and fail.
                            default:
                                convertedValue = null;
                                return false;
                        }
                    }

                    // явное преоброзование примитивов
                    try
                    {
                        // Floating values are rounded with ties to even, so 3.7 to Int32 gives 4
                        // and 2.5 gives 2. Overflow or an invalid cast throws and ends in false.
                        convertedValue = Convert.ChangeType(value, convertibleTypeCode, culture ?? ProjectCulture.Invariant);
                        return true;
                    }
                    catch
                    { }
                }

                convertedValue = null;
                return false;
            }

            /// <summary>
            /// The target's converter is used when it accepts the source type; otherwise the
            /// source's converter is asked to convert toward the target. A result of UnsetValue
            /// counts as failure.
            /// </summary>
            public static bool TryFromTypeConverter(Type type, object value, out object convertedValue, CultureInfo culture = null, bool cached = true)
            {
                // value must not be null; Try and TryConvertType both handle null before calling
                // this.
                var valueType = value.GetType();
                var converter = cached ? typeConverter : type.GetTypeConverter();
                if (converter.CanConvertFrom(valueType))
                {
                    try
                    {
                        convertedValue = converter.ConvertFrom(null, culture ?? ProjectCulture.Invariant, value);
                        if (convertedValue != DependencyProperty.UnsetValue)
                            return true;
                    }
                    catch
                    {
                        // особенность конвертер double в string ругается на значения Min\Max скрытые в __DynamicallyInvokable и получает значение null
                        if (type == typeof(double) && value is string)
                        {
                            // This is reached only when the forward converter throws for a double
                            // target. Text equal to what ConvertToString(double) prints for either
                            // limit maps to that limit.
                            if ((string)value == ConvertionHelper.ConvertToString(double.MinValue, culture: culture ?? ProjectCulture.Invariant))
                            {
                                convertedValue = double.MinValue;
                                return true;
                            }

                            if ((string)value == ConvertionHelper.ConvertToString(double.MaxValue, culture: culture ?? ProjectCulture.Invariant))
                            {
                                convertedValue = double.MaxValue;
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // может быть получен через обратное преобразование
                    var backwardTypeConvertion = valueType.GetTypeConverter();
                    // The source converter is tried only when the target converter cannot take the
                    // source type at all, not when it merely fails.
                    if (backwardTypeConvertion.CanConvertTo(type))
                    {
                        try
                        {
                            convertedValue = backwardTypeConvertion.ConvertTo(null, culture ?? ProjectCulture.Invariant, value, type);
                            if (convertedValue != DependencyProperty.UnsetValue)
                                return true;
                        }
                        catch
                        { }
                    }
                }

                // Every failure ends with the target's default, such as 0 for int or null for
                // classes.
                convertedValue = type.GetDefault();
                return false;
            }
        }
    }
}
