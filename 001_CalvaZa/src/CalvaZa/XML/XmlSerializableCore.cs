using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace CalvaZa.XML
{
    /// <summary>
    /// Writes an <see cref="IXmlSerializable"/> owner as <c>&lt;tag Namespace="clr-namespace:N;assembly=A"&gt;</c>
    /// with its own content, and reads such an element back into the owner or into a new object.
    /// </summary>
    public class XmlSerializableCore<T> where T : IXmlSerializable
    {
        internal const string NamespaceAttribute = "Namespace";
        const string ClrPrefix = "clr-namespace:";
        const string AssemblyPrefix = ";assembly=";

        readonly T _owner;

        public XmlSerializableCore(T owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Reads the element the reader stands on: its attributes go to <paramref name="attributeParser"/>,
        /// its child elements to <paramref name="elementParser"/>, which must read past the child.
        /// The reader ends after the element.
        /// </summary>
        public void ReadXml(XmlReader reader, Action<XmlReader> attributeParser, Action<XmlReader> elementParser)
        {
            reader.MoveToContent();
            int depth = reader.Depth;

            if (attributeParser != null && reader.MoveToFirstAttribute())
            {
                do attributeParser(reader);
                while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.Read();
            while (!reader.EOF && reader.Depth > depth)
            {
                if (reader.NodeType == XmlNodeType.Element && elementParser != null)
                    elementParser(reader);
                else
                    reader.Read();
            }

            if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
                reader.Read();
        }

        public void XSerialize(XmlWriter writer, Func<string> tagName)
        {
            Write(_owner, writer, tagName());
        }

        internal static void Write(object owner, XmlWriter writer, string tagName)
        {
            Type type = owner.GetType();
            writer.WriteStartElement(tagName);
            writer.WriteAttributeString(NamespaceAttribute,
                ClrPrefix + type.Namespace + AssemblyPrefix + type.Assembly.GetName().Name);
            ((IXmlSerializable)owner).WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates the object named by the element the reader stands on and lets it read the element.
        /// </summary>
        public static T XDeserialize(XmlReader reader) => (T)Read(reader);

        internal static object Read(XmlReader reader)
        {
            reader.MoveToContent();
            string value = reader.GetAttribute(NamespaceAttribute);
            string name = GetNameSpace(value) + "." + reader.LocalName;

            int assembly_index = value == null ? -1 : value.IndexOf(AssemblyPrefix, StringComparison.Ordinal);
            Type type = null;
            if (assembly_index >= 0)
                type = Assembly.Load(value.Substring(assembly_index + AssemblyPrefix.Length)).GetType(name);
            if (type == null)
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null || !typeof(IXmlSerializable).IsAssignableFrom(type))
                throw new XmlException("Unknown type " + name);

            IXmlSerializable result = (IXmlSerializable)Activator.CreateInstance(type, true);
            result.ReadXml(reader);
            return result;
        }

        /// <summary>
        /// Returns the CLR namespace that a Namespace attribute names, or null.
        /// </summary>
        public static string GetNameSpace(string namespaceAttribute)
        {
            if (string.IsNullOrEmpty(namespaceAttribute))
                return null;

            string result = namespaceAttribute.StartsWith(ClrPrefix, StringComparison.Ordinal)
                ? namespaceAttribute.Substring(ClrPrefix.Length) : namespaceAttribute;
            int assembly_index = result.IndexOf(AssemblyPrefix, StringComparison.Ordinal);
            return assembly_index >= 0 ? result.Substring(0, assembly_index) : result;
        }
    }

    public static class XmlReaderExtensions
    {
        /// <summary>
        /// Reads the element written by <see cref="XmlSerializableCore{T}.XSerialize"/> back into a new object.
        /// </summary>
        public static object XmlDeserialize(this XmlReader reader) => XmlSerializableCore<IXmlSerializable>.Read(reader);
    }
}
