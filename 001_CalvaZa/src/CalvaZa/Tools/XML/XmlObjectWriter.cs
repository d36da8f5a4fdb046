using System.Xml;
using System.Xml.Serialization;
using CalvaZa.XML;

namespace CalvaZa.Tools.XML
{
    /// <summary>
    /// Writes an <see cref="IXmlSerializable"/> object as one element named after its type, in the
    /// form of <see cref="XmlSerializableCore{T}.XSerialize"/>, so that <see cref="XmlObjectReader.Load"/>
    /// creates the same type again.
    /// </summary>
    public static class XmlObjectWriter
    {
        public static void Save(object obj, XmlWriter writer)
        {
            XmlSerializableCore<IXmlSerializable>.Write(obj, writer, obj.GetType().Name);
        }
    }
}
