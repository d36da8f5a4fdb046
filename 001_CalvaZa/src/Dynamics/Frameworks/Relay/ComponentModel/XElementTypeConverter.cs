using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Xml.Linq;

namespace Dynamics.Frameworks.Relay.ComponentModel
{
    /// <summary>
    /// Provides a base class for creating design-time type converters for classes with the
    /// <see cref="IXElementPersistable"/> interface.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     This class can be used as a base class to create a converter for your class. It already
    ///     implements several of the conversions methods and extracts the required
    ///     <see cref="XElement"/> for those methods. Only four abstract methods need to be
    ///     implemented to make full type conversion.
    ///   </para>
    ///   <para>
    ///     For a generic implementation that also preserves type safety use the
    ///     generic <see cref="XElementGenericTypeConverter{T}"/> class instead.
    ///   </para>
    ///   <para>
    ///     <i>Object</i> ? <i>XElement</i> conversions are done using the <see cref="IXElementPersistable"/>
    ///     interface, <i>XElement</i> ? <i>String</i> conversions use the
    ///     <see cref="XElement.ToString(SaveOptions)"/> method with <see cref="SaveOptions.DisableFormatting"/>,
    ///     and <i>Object</i> ? <i>String</i> conversions are done by combining those two.
    ///   </para>
    /// </remarks>
    public abstract class XElementTypeConverter : TypeConverter
    {
        /// <summary>
        /// Converts an <see cref="XElement"/> to an instance of the object.
        /// </summary>
        /// <param name="xmlValue">
        /// The node that contains the persisted object instance.
        /// </param>
        /// <returns>
        /// The deserialized object.
        /// </returns>
        /// <remarks>
        ///   <para>
        ///     This method must either return a valid instance or <see langword="null"/>. If <see langword="null"/>
        ///     is returned, the converter will attempt to convert the first child element if
        ///     it exists. The two return values also dictate the return value of the parent
        ///     <see cref="ConvertFrom"/> method, in the sense described at that method.
        ///   </para>
        /// </remarks>
        protected abstract object ConvertFromXml(XElement xmlValue);

        /// <summary>
        /// Converts an object instance to <see cref="XElement"/>
        /// </summary>
        /// <param name="value">
        /// The object to persist.
        /// </param>
        /// <returns>
        /// The persisted XML value.
        /// </returns>
        /// <remarks>
        ///   <para>
        ///     This method may return <see langword="null"/>, which means that the
        ///     serializing method should return <see cref="DependencyProperty.UnsetValue"/>.
        ///   </para>
        /// </remarks>
        protected abstract XElement ConvertToXml(object value);

        /// <summary>
        /// Converts the object to its string representation.
        /// </summary>
        /// <param name="value">
        /// The object to convert to string.
        /// </param>
        /// <returns>
        /// A <see cref="DisplayString" /> representation of the object.
        /// </returns>
        /// <remarks>
        ///   <para>
        ///     This method can never return <see langword="null" />, but can return a
        ///     <see cref="DisplayString" /> if <see cref="DisplayString.Text" /> returns
        ///     <see langword="null" />.
        ///   </para>
        /// </remarks>
        protected abstract DisplayString ConvertToDisplayString(object value);

        /// <inheritdoc/>
        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof(String) || sourceType == typeof(XElement) || base.CanConvertFrom(context, sourceType);

        /// <inheritdoc/>
        /// <remarks>
        ///   <para>
        ///     This method will try to interpret the <paramref name="value"/> as an <see cref="XElement"/>
        ///     and if it can be converted that element will be used to invoke the <see cref="ConvertFromXml"/>
        ///     method. If the element cannot be interpreted as an XML element, it will be interpreted
        ///     as a well-formed XML element instead. If that fails or if the <paramref name="value"/> is not
        ///     a string, <see cref="DependencyProperty.UnsetValue"/> is returned.
        ///   </para>
        ///   <para>
        ///     If the <see cref="ConvertFromXml"/> method returns <see langword="null"/>, this method will
        ///     attempt to find the first child element of the persisted XML and use this as the argument to
        ///     <see cref="ConvertFromXml"/>.
        ///   </para>
        ///   <para>
        ///     The return value of <see cref="ConvertFromXml"/> is also the return value of this method
        ///     as long as it is not <see langword="null"/>. If after these two tries a <see langword="null"/>
        ///     value is obtained, a value indicating that the required value could
        ///     not be determined (<see cref="DependencyProperty.UnsetValue"/>) is returned instead.
        ///   </para>
        /// </remarks>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value goes to the base converter, which for a null input raises the standard
            // conversion failure instead of returning the unset marker.
            if (value != null)
            {
                // An XElement instance is used directly; only strings are parsed, so no other
                // source type is treated as XML.
                var element = value as XElement;
                if (element == null)
                {
                    var stringValue = value as String;
                    if (stringValue != null)
                    {
                        // Text that is not well-formed XML, including an empty string or a
                        // fragment with two root elements, makes XElement.Parse throw.
                        try
                        {
                            element = XElement.Parse(stringValue);
                        }
                        catch
                        {
                            // Any parse failure is reported as the unset marker rather than an
                            // exception, so a designer can show "no value" for corrupt persisted
                            // text.
                            return DependencyProperty.UnsetValue;
                        }
                    }
                }
                // The element is still null here when the value was neither an XElement nor a
                // string, for example an int.
                if (element != null)
                {
                    Object result = ConvertFromXml(element);
                    if (result == null)
                    {
                        // The fallback uses only FirstNode, the very first child node. If that
                        // node is text, a comment or whitespace, the cast yields null and no
                        // second attempt is made, even when a later sibling is an element. This
                        // lets a wrapper such as <Setting><Value .../></Setting> be read as its
                        // inner element.
                        element = element.FirstNode as XElement;
                        if (element != null)
                        {
                            result = ConvertFromXml(element);
                        }
                    }

                    // Both attempts returning null gives the unset marker, so this method never
                    // returns null for a non-null input.
                    return result ?? DependencyProperty.UnsetValue;
                }

                // Non-string, non-XElement inputs never reach the base converter, even if it could
                // handle them.
                return DependencyProperty.UnsetValue;
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <inheritdoc/>
        public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            => destinationType == typeof(String) || destinationType == typeof(XElement)
            || destinationType == typeof(DisplayString) || base.CanConvertTo(context, destinationType);

        /// <inheritdoc/>
        /// <remarks>
        ///   <para>
        ///     If the <paramref name="destinationType"/> is <see cref="XElement"/>, this method
        ///     invokes the <see cref="ConvertToXml"/> method.
        ///     If the <paramref name="destinationType"/> is <see cref="String"/>, this method first
        ///     invokes the <see cref="ConvertToXml"/> method and then uses
        ///     <see cref="XElement.ToString(SaveOptions)"/> with <see cref="SaveOptions.DisableFormatting"/>
        ///     as the method of converting it to string. If any of these methods returns <see langword="null"/>,
        ///     <see cref="DependencyProperty.UnsetValue"/> is returned. If the required destination type
        ///     is <see cref="DisplayString"/> the <see cref="ConvertToDisplayString"/> is used.
        ///   </para>
        /// </remarks>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null value skips all three branches and falls through to the base converter for
            // every destination type.
            if (value != null)
            {
                if (destinationType == typeof(XElement))
                {
                    // A null result from ConvertToXml becomes the unset marker, so callers never
                    // receive a null XElement.
                    return ConvertToXml(value) ?? DependencyProperty.UnsetValue;
                }

                if (destinationType == typeof(String))
                {
                    // The string form is always derived from the XML form, so ConvertFrom with a
                    // string reads back what this branch wrote.
                    var result = ConvertToXml(value);
                    if (result == null)
                    {
                        return DependencyProperty.UnsetValue;
                    }

                    // DisableFormatting writes the element on one line without indentation, for
                    // example <Item a="1"><Child /></Item>.
                    return result.ToString(SaveOptions.DisableFormatting);
                }

                if (destinationType == typeof(DisplayString))
                {
                    // This result is passed through even if it is null; no unset-marker
                    // substitution is done for display strings.
                    return ConvertToDisplayString(value);
                }
            }

            // Any other destination type goes to the base TypeConverter, which handles string
            // conversion for null values and otherwise may throw.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
