/*
 * Runs RetProtocolGeneratorManager.Export on protocol.xml with main.doc as its template and
 * compares the written report with report.expected.txt line by line. A random temporary folder
 * holds the output and is removed recursively afterwards. A target whose folder does not exist
 * makes Export return null instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using DradaFen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// RetProtocolGeneratorManager.Export as the test manager calls it: WordReportFormatter fills
    /// the templates' links on the Word stand-in, which writes a document as its text.
    /// </summary>
    public class ReportTests
    {
        static string Data(string name) => TestData.File("Dradafen", "Report", name);

        [Fact]
        public void TemplateLinksAreFilledFromProtocolXml()
        {
            XElement protocol = XElement.Load(Data("protocol.xml"));
            // An absolute template path lets the template be found wherever the tests run.
            protocol.SetAttributeValue("TemplateFilePath", Data("main.doc"));
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                string report = Path.Combine(folder, "Протокол.doc");

                string result = new RetProtocolGeneratorManager().Export(report, protocol.ToString(), new Dictionary<string, object>());

                // On success Export returns the path it was given.
                Assert.Equal(report, result);
                Assert.Equal(File.ReadAllLines(Data("report.expected.txt")), File.ReadAllLines(report));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ExportIntoMissingFolderGivesNull()
        {
            XElement protocol = XElement.Load(Data("protocol.xml"));
            protocol.SetAttributeValue("TemplateFilePath", Data("main.doc"));
            // The random folder is never created, so the target's directory is missing.
            string report = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Протокол.doc");

            string result = new RetProtocolGeneratorManager().Export(report, protocol.ToString(), new Dictionary<string, object>());

            Assert.Null(result);
        }
    }
}
