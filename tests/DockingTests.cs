using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using CalvaZa.Tools.SettingsProvider;
using CalvaZa.Tools.XML;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A layout grid as SplitterGrid writes and reads it (SplitterGrid itself is WPF): its type
    /// as an attribute, each item through XmlObjectWriter.Save or as a property element, and on
    /// reading each child element handed to XmlObjectReader.Load.
    /// </summary>
    public class DockPane : IXmlSerializable
    {
        public string DockType;
        public List<object> Items = new List<object>();

        public XmlSchema GetSchema() => null;

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("DockType", DockType);
            foreach (object item in Items)
            {
                if (item is string text)
                    writer.WriteElementString("DockPane.SelectedIndex", text);
                else
                    XmlObjectWriter.Save(item, writer);
            }
        }

        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            DockType = reader["DockType"];
            if (reader.IsEmptyElement)
                return;
            XmlReader subTree = reader.ReadSubtree();
            subTree.MoveToContent();
            subTree.ReadStartElement();
            subTree.MoveToContent();
            do
            {
                bool isEmptyElement = subTree.IsEmptyElement;
                // A property element is read in place, as DockingWindow reads its values.
                if (subTree.LocalName.Contains("."))
                    Items.Add(XmlObjectReader.Load(subTree));
                else
                    Items.Add(XmlObjectReader.Load(subTree.ReadSubtree()));
                if (!isEmptyElement && subTree.NodeType == XmlNodeType.EndElement)
                    subTree.ReadEndElement();
                else
                    subTree.Read();
            } while (reader.NodeType != XmlNodeType.EndElement);
        }
    }

    /// <summary>
    /// A pane that writes its header but reads nothing back, as DockingControl does.
    /// </summary>
    public class DockLeaf : IXmlSerializable
    {
        public XmlSchema GetSchema() => null;
        public void WriteXml(XmlWriter writer) => writer.WriteElementString("DockLeaf.Header", "Log");
        public void ReadXml(XmlReader reader) { }
    }

    public class DockPaneSettings : SettingsProviderNode
    {
        public double Width { get; set; }
        public string Caption { get; set; }
    }

    public class DockingTests
    {
        static string Save(object obj)
        {
            var text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                XmlObjectWriter.Save(obj, writer);
            return text.ToString();
        }

        static object Load(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreWhitespace = true }))
                return XmlObjectReader.Load(reader);
        }

        [Fact]
        public void LayoutGraphIsWrittenAndReadBack()
        {
            var layout = new DockPane { DockType = "Column" };
            var row = new DockPane { DockType = "Row" };
            row.Items.Add(new DockLeaf());
            row.Items.Add(new DockPaneSettings { Width = 120.5, Caption = "Log" });
            layout.Items.Add(row);
            layout.Items.Add("2");
            layout.Items.Add(new DockPane { DockType = "Tab" });

            string xml = Save(layout);
            var loaded = (DockPane)Load(xml);

            Assert.StartsWith("<DockPane Namespace=\"clr-namespace:Tests;assembly=Tests\" DockType=\"Column\">", xml);
            Assert.Equal("Column", loaded.DockType);
            Assert.Equal(3, loaded.Items.Count);
            var loadedRow = Assert.IsType<DockPane>(loaded.Items[0]);
            Assert.Equal("Row", loadedRow.DockType);
            Assert.Equal(2, loadedRow.Items.Count);
            Assert.IsType<DockLeaf>(loadedRow.Items[0]);
            var settings = Assert.IsType<DockPaneSettings>(loadedRow.Items[1]);
            Assert.Equal(120.5, settings.Width);
            Assert.Equal("Log", settings.Caption);
            Assert.Equal("2", loaded.Items[1]);
            var tab = Assert.IsType<DockPane>(loaded.Items[2]);
            Assert.Equal("Tab", tab.DockType);
            Assert.Empty(tab.Items);
        }

        [Fact]
        public void ElementNamingAnUnknownTypeIsRefused()
        {
            string xml = Save(new DockPane { DockType = "Tab" }).Replace("clr-namespace:Tests;", "clr-namespace:Tests.Gone;");

            Assert.Throws<XmlException>(() => Load(xml));
        }
    }
}
