using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dynamics.Frameworks.SCL
{
    /// <summary>
    /// An SCL file (.scd, .icd, .ssd, .cid, .iid, .sed) read with LINQ to XML.
    /// </summary>
    public class SclFile
    {
        public XDocument Document { get; private set; }

        private Dictionary<string, XElement> _Types = new Dictionary<string, XElement>();

        /// <summary>
        /// Gives false for a missing file or an XML file that is not SCL; a file that is not
        /// well-formed XML throws an XmlException.
        /// </summary>
        public bool LoadFile(string fileName)
        {
            Document = null;
            _Types.Clear();
            if (!File.Exists(fileName))
                return false;
            var document = XDocument.Load(fileName);
            if (document.Root.Name.LocalName != "SCL")
                return false;
            Document = document;
            // LNodeType, DOType, DAType and EnumType by id; the first of a repeated id wins.
            foreach (var type in Elements(Document.Root, "DataTypeTemplates").Elements())
            {
                var id = (string)type.Attribute("id");
                if (id != null && !_Types.ContainsKey(id))
                    _Types.Add(id, type);
            }
            return true;
        }

        public IEnumerable<string> GedIedNames() => Ieds().Select(ied => (string)ied.Attribute("name"));

        public IEnumerable<XElement> Ieds() =>
            Document == null ? Enumerable.Empty<XElement>() : Elements(Document.Root, "IED");

        public XElement GetIed(string name) => Ieds().FirstOrDefault(ied => (string)ied.Attribute("name") == name);

        /// <summary>
        /// The IP address of the IED's first access point that has one, or null.
        /// </summary>
        public string GetIedIP(string name)
        {
            if (Document == null)
                return null;
            return Elements(Document.Root, "Communication").Elements(Name("SubNetwork")).Elements(Name("ConnectedAP"))
                .Where(ap => (string)ap.Attribute("iedName") == name)
                .Elements(Name("Address")).Elements(Name("P"))
                .Where(p => (string)p.Attribute("type") == "IP")
                .Select(p => p.Value.Trim())
                .FirstOrDefault();
        }

        /// <summary>
        /// A data type template by its id, or null.
        /// </summary>
        public XElement GetType(string id)
        {
            if (id != null && _Types.TryGetValue(id, out XElement type))
                return type;
            return null;
        }

        public XName Name(string localName) => Document.Root.Name.Namespace + localName;

        private IEnumerable<XElement> Elements(XElement parent, string localName) => parent.Elements(Name(localName));
    }
}
