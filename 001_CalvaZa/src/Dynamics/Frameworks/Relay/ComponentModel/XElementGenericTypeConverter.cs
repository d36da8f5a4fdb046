using System.Xml.Linq;

namespace Dynamics.Frameworks.Relay.ComponentModel
{
    /// <summary>
    /// Provides a type converter implementation for classes with the <see cref="IXElementPersistable" />
    /// interface to convert instances to and from <see langword="string" /> and <see cref="XElement" /> types
    /// </summary>
    /// <typeparam name="T">
    /// The type to convert.
    /// </typeparam>
    /// <remarks>
    /// 	<para>
    /// Generic implementation of <see cref="XElementTypeConverter" /> to handle classes which implement
    /// the <see cref="IXElementPersistable" /> interface.
    /// </para>
    /// </remarks>
    public abstract class XElementGenericTypeConverter<T> : XElementTypeConverter
        where T : class
    {
        /// <summary>
        /// Converts an <see cref="XElement" /> to an instance of the type <typeparamref name="T" />.
        /// </summary>
        /// <param name="xmlValue">
        /// The persisted form of <typeparamref name="T" />.
        /// </param>
        /// <returns>
        /// A newly instantiated object of the type <typeparamref name="T" />
        /// </returns>
        /// <remarks>
        /// 	<para>
        /// This method does not handle <see cref="System.DBNull" /> values. In case a <see cref="System.DBNull" />
        /// value is passed to this method the return value is undefined, and the operation may fail.
        /// </para>
        /// </remarks>
        public abstract T ConvertGenericFromXml(XElement xmlValue);

        /// <summary>
        /// Converts an instance of type <typeparamref name="T" /> to its XML form.
        /// </summary>
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// <returns>
        /// The XML representation of <paramref name="value" />.
        /// </returns>
        public abstract XElement ConvertGenericToXml(T value);

        /// <inheritdoc />
        protected sealed override object ConvertFromXml(XElement xmlValue)
        {
            // A null return from the derived converter is passed on unchanged, so the base class
            // retries with the first child element.
            return ConvertGenericFromXml(xmlValue);
        }

        /// <inheritdoc />
        protected sealed override XElement ConvertToXml(object value)
        {
            // The null check comes before the cast, so a null value yields null and the base class
            // turns it into the unset marker.
            if (value is null)
            {
                return null;
            }
            // The direct cast throws InvalidCastException when value is not a T; no type check is
            // made first.
            return ConvertGenericToXml((T)value);
        }

        /// <inheritdoc />
        protected sealed override DisplayString ConvertToDisplayString(object value)
        {
            if (value is null)
            {
                // A null value gets a DisplayString with null text instead of a null reference,
                // which keeps the non-null return rule.
                return new DisplayString(null);
            }
            // As in ConvertToXml, a value of the wrong type makes the cast throw before the
            // virtual method is called.
            return ConvertGenericToDisplayString((T)value);
        }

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
        /// 	<para>
        /// This method can never return <see langword="null" />, but can return a
        /// <see cref="DisplayString" /> if <see cref="DisplayString.Text" /> returns
        /// <see langword="null" />.
        /// </para>
        /// </remarks>
        public virtual DisplayString ConvertGenericToDisplayString(T value)
        {
            // The default has null text; derived converters override this to supply readable text.
            return new DisplayString(null);
        }
    }
}
