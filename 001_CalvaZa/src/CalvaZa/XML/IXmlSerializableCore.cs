namespace CalvaZa.XML
{
    /// <summary>
    /// An object that writes itself as one element through <see cref="XmlSerializableCore{T}"/>.
    /// </summary>
    public interface IXmlSerializableCore
    {
    }
}
