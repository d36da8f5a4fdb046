using System.Xml;
using System.Xml.Serialization;
using CalvaZa.XML;

namespace CalvaZa.Tools.XML
{
    /// <summary>
    /// Reads back one element of a saved layout: an element with a Namespace attribute, as
    /// <see cref="XmlObjectWriter.Save"/> writes it, becomes an object of the named type; a property
    /// element ("Owner.Property") gives the value it holds; any other element is XAML.
    /// </summary>
    public static class XmlObjectReader
    {
        /// <summary>
        /// Reads the element the reader stands on. The reader is left on the element's end tag (or
        /// on the element itself when it is empty), however much of it the object read.
        /// </summary>
        public static object Load(XmlReader reader)
        {
            reader.MoveToContent();
            using (XmlReader element = reader.ReadSubtree())
            {
                element.MoveToContent();
                if (element.GetAttribute(XmlSerializableCore<IXmlSerializable>.NamespaceAttribute) != null)
                    return element.XmlDeserialize();
                if (element.LocalName.Contains("."))
                    return LoadValue(element);
                return LoadXaml(element);
            }
        }

        /// <summary>
        /// The value of a property element: its one child element, or its text when the value
        /// was written as text.
        /// </summary>
        static object LoadValue(XmlReader reader)
        {
            if (reader.IsEmptyElement)
                return null;
            reader.Read();
            if (reader.MoveToContent() == XmlNodeType.Element)
                return Load(reader);
            return reader.ReadContentAsString();
        }

        /// <summary>
        /// Kept apart so that reading the other forms needs no WPF.
        /// </summary>
        static object LoadXaml(XmlReader reader)
        {
            return System.Windows.Markup.XamlReader.Load(reader);
        }
    }
}
