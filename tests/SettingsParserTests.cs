/*
 * Converts DCF parameter files together with setting text files, and an e3 XML file, into settings
 * XML, comparing each result with an expected file. The selector given to the converter decides
 * the key scheme: "Id6" writes id6 keys, while an empty selector finds settings by Russian
 * description (name). Convert follows one fixed order, from files set to ConvertToXElement,
 * UpdateXElement and ConvertXElementToString. The file-based test splits that work across two
 * converters that share only the XML file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DradaFen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DcfToXElementConverter driven as RetSettingsParserManager.Execute drives it once the user
    /// has picked the files in its dialogs.
    /// </summary>
    public class SettingsParserTests
    {
        static string Data(string name) => TestData.File("Dradafen", name);

        static XElement Convert(string selector, string dcf, string txt)
        {
            var converter = new DcfToXElementConverter(selector);
            // XmlSettings is false for these selectors, so the DCF and text paths apply; "e3"
            // turns it true.
            Assert.False(converter.XmlSettings);
            converter.DcfFileName = Data(dcf);
            converter.SettingsFileName = Data(txt);
            // UpdateXElement fills values from the settings file into the element that
            // ConvertToXElement built, so the order matters.
            converter.ConvertToXElement();
            converter.UpdateXElement();
            return XElement.Parse(converter.ConvertXElementToString());
        }

        [Fact]
        public void Dcf400AndSettingsTxtBecomeSettingsXmlWithId6Keys()
        {
            XElement settings = Convert("Id6", "v400.dcf", "v400.txt");
            // On a mismatch the actual XML becomes the failure message.
            Assert.True(XNode.DeepEquals(XElement.Load(Data("v400.expected.xml")), settings), settings.ToString());
        }

        [Fact]
        public void OldDcfSettingsAreFoundByNameAndUnit()
        {
            XElement settings = Convert("", "old.dcf", "old.txt");

            Assert.Equal("Description(ru-RU)", (string)settings.Attribute("RetSettingsParserNodeSelectorType"));
            Assert.Equal("name", (string)settings.Attribute("RetSettingsParserNodeSelectorAttributeName"));
            // The first Group must have exactly one following group; its first Setting is the
            // current setting.
            XElement current = settings.Element("Group").ElementsAfterSelf().Single().Element("Setting");
            // Old files give no id6 attribute, so the expected id6 is null.
            Assert.Equal(new[] { "Ток срабатывания", "2.50", "*Iном", null },
                new[] { (string)current.Attribute("name"), (string)current.Attribute("value"), (string)current.Attribute("factor"), (string)current.Attribute("id6") });
            Assert.Equal("Выкл", (string)current.ElementsAfterSelf().Single().Attribute("value"));
        }

        [Fact]
        public void Id6SettingsAreFoundWhenANewConverterUpdatesTheXmlFile()
        {
            string xml = Path.GetTempFileName();
            try
            {
                var converter = new DcfToXElementConverter("Id6");
                converter.DcfFileName = Data("v400.dcf");
                converter.XmlFileName = xml;
                // ConvertToXmlFile writes the DCF structure to the file; a second converter then
                // reads the file back and fills in the values.
                Assert.True(converter.ConvertToXmlFile());

                var updater = new DcfToXElementConverter("Id6");
                updater.XmlFileName = xml;
                updater.SettingsFileName = Data("v400.txt");
                Assert.True(updater.UpdateXmlFile());

                XElement settings = XElement.Load(xml);
                Assert.True(XNode.DeepEquals(XElement.Load(Data("v400.expected.xml")), settings), settings.ToString());
            }
            finally
            {
                File.Delete(xml);
            }
        }

        /// <summary>
        /// A parameter row with fewer than 15 fields throws out of the conversion; Execute catches
        /// it, shows it in a message box and returns an empty string.
        /// </summary>
        [Fact]
        public void MalformedDcfRowThrowsToThePlugin()
        {
            var converter = new DcfToXElementConverter("");
            converter.DcfFileName = Data("bad.dcf");

            // Fails already in ConvertToXElement, before any settings file is set.
            Assert.Throws<IndexOutOfRangeException>(() => converter.ConvertToXElement());
        }

        [Fact]
        public void E3XmlBecomesSettingsXml()
        {
            var converter = new DcfToXElementConverter("e3");
            Assert.True(converter.XmlSettings);
            converter.SettingsFileName = Data("e3.xml");
            // No DCF is involved: the settings file alone is turned into the element.
            Assert.True(converter.ConvertXmlSettingsToXElement());
            XElement settings = XElement.Parse(converter.ConvertXElementToString());
            Assert.True(XNode.DeepEquals(XElement.Load(Data("e3.expected.xml")), settings), settings.ToString());
        }
    }
}
