/*
 * Checks the IEC 61850 explorer's three model sources: an SCL file read through SclSourceAdapter,
 * a device reached through IedSourceAdapter, and SclFile's handling of bad input. The file tests
 * share station.scd, which holds two IEDs and is opened by the Open helper. The device test points
 * two environment settings at an address and at the test data folder, and clears them in finally
 * whatever happens. The last test shows that SclFile.LoadFile either returns false or throws,
 * while the adapter turns both outcomes into an invalid, empty state.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using DranoVan.IecExplorer;
using Dynamics.Frameworks.SCL;
using Xunit;

namespace Tests
{
    public class IecExplorerTests
    {
        static string Station() => TestData.File("Iec", "station.scd");

        /// <summary>
        /// Open itself does not throw for a missing or malformed file; the last test depends on
        /// that.
        /// </summary>
        static SclSourceAdapter Open(string fileName)
        {
            var adapter = new SclSourceAdapter();
            adapter.Open(fileName);
            return adapter;
        }

        [Fact]
        public void SclSourceGivesIedsLogicalDevicesDataSetsAndReports()
        {
            var adapter = Open(Station());
            var model = adapter.ModelExplorer;

            Assert.True(adapter.IsValid);
            Assert.Equal(new[] { "IED1", "IED2" }, adapter.IEDCollection);
            // The first IED of the collection is selected on open, and IP follows the selected
            // IED.
            Assert.Equal("IED1", adapter.IED);
            Assert.Equal("127.0.0.1", adapter.IP);
            Assert.Equal(new[] { "IED1LD0", "IED1PROT" }, model.GetLogicalDevices());
            Assert.Equal(new[] { "IED1LD0/LLN0.Status", "IED1LD0/LLN0.Measures" }, model.GetDataSets("IED1LD0"));
            // A logical device without data sets gives null, not an empty sequence.
            Assert.Null(model.GetDataSets("IED1PROT"));
            Assert.Equal(new[] { "IED1LD0/LLN0.urcbStatus", "IED1LD0/LLN0.brcbMeasures" }, model.GetReportControlBlocks("IED1LD0"));
            Assert.Equal("IED1LD0/LLN0.Status", model.GetRcbDataSet("IED1LD0/LLN0.urcbStatus"));
            // Each variable carries its functional constraint in brackets, and members may come
            // from other logical devices.
            Assert.Equal(new[] { "IED1LD0/Q0XCBR1.Pos[ST]", "IED1PROT/PTOC1.Op.general[ST]" }, model.GetDataSetVariables("IED1LD0/LLN0.Status"));

            // Selecting a logical device of another IED switches the adapter to that IED; the same
            // ModelExplorer object then answers for it.
            adapter.SelectAssociatedIED("IED2LD0");

            Assert.Equal("IED2", adapter.IED);
            Assert.Equal("127.0.0.2", adapter.IP);
            Assert.Equal(new[] { "IED2LD0" }, model.GetLogicalDevices());
        }

        [Fact]
        public void DeviceSourceBrowsesTheIedNamedBySetting()
        {
            // The simulated IED answers at the address of this setting; its model and files are
            // those of the test data folder.
            Environment.SetEnvironmentVariable("IEC61850_SIMULATED_IED", "127.0.0.1:10102");
            // The device's files are served from the folder that holds station.scd.
            Environment.SetEnvironmentVariable("IEC61850_SIMULATED_IED_FOLDER", Path.GetDirectoryName(Station()));
            try
            {
                var dataModel = new IecDataModel();
                var device = (IedSourceAdapter)dataModel.SelectedSourceAdapter;
                var files = new IecFileSystem(dataModel);

                // An address without the port of the setting leaves the device unconnected and
                // does not throw.
                device.Connect("127.0.0.1");
                Assert.False(device.IsConnected);

                device.Connect("127.0.0.1:10102");
                Assert.True(device.IsConnected);
                Assert.Equal(new[] { "IED1LD0", "IED1PROT" }, device.ModelExplorer.GetLogicalDevices());

                // After connecting, the file root lists the single file in that folder.
                files.ConnectCommand.Execute(null);
                Assert.Equal(new[] { "station.scd" }, files.Root.Nodes.Select(node => node.Content));
            }
            finally
            {
                Environment.SetEnvironmentVariable("IEC61850_SIMULATED_IED", null);
                Environment.SetEnvironmentVariable("IEC61850_SIMULATED_IED_FOLDER", null);
            }
        }

        [Fact]
        public void MissingOrMalformedSclFileIsRefused()
        {
            var missing = Path.Combine(Path.GetTempPath(), "no-such-station.scd");
            // GetTempFileName creates the file, so both temporary files exist and are deleted in
            // finally.
            var malformed = Path.GetTempFileName();
            var notScl = Path.GetTempFileName();
            // Unclosed elements make LoadFile throw XmlException rather than return false.
            File.WriteAllText(malformed, "<SCL><IED name=\"IED1\">");
            // Well-formed XML whose root is not SCL gives false.
            File.WriteAllText(notScl, "<Station />");
            try
            {
                // The explorer's logical-device mode returns null on false and on any exception.
                Assert.False(new SclFile().LoadFile(missing));
                Assert.Throws<XmlException>(() => new SclFile().LoadFile(malformed));
                Assert.False(new SclFile().LoadFile(notScl));

                // The adapter covers both the false and the throwing case: it stays invalid with a
                // null IED collection.
                foreach (var fileName in new[] { missing, malformed })
                {
                    var adapter = Open(fileName);
                    Assert.False(adapter.IsValid);
                    Assert.Null(adapter.IEDCollection);
                }
            }
            finally
            {
                File.Delete(malformed);
                File.Delete(notScl);
            }
        }
    }
}
