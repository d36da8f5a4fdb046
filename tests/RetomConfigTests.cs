using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DranoVan.RetomConfig.ViewModel;
using DranoVan.RetomConfig.ViewModel.MmsReportDialogs;
using RetDriver.Info.Base;
using RetDriver.Info.Mms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The hardware settings' code that runs without WPF. The settings view model, the channel
    /// tabs and the wizard pages derive from ViewModelBase, whose static constructor needs
    /// PresentationCore, so they cannot be created here.
    /// </summary>
    public class RetomConfigTests
    {
        static string Data(string name) => TestData.File("RetomConfig", name);

        [Fact]
        public void ConnectionCheckKeepsAverageAndLargestRoundTrip()
        {
            var status = new RetomNetStatus();
            var changed = new List<string>();
            status.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            status.RoundtripTimeAvrg = 10;
            status.RoundtripTimeAvrg = 30;
            status.RoundtripTimeAvrg = 5;

            Assert.Equal(15, status.RoundtripTimeAvrg);
            Assert.Equal(30, status.RoundtripTimeMax);
            Assert.Contains("RoundtripTimeMax", changed);

            // a sample equal to the average counts too: (15*4+35)/5
            status.RoundtripTimeAvrg = 15;
            status.RoundtripTimeAvrg = 35;
            Assert.Equal(19, status.RoundtripTimeAvrg);
        }

        [Fact]
        public void MmsRecordEditorWritesTheCopyBackOnlyOnConfirm()
        {
            var record = new MmsReportVariablePathManagerRecord("127.0.0.1|IED1LD0/LLN0$BR$brcb01|IED1LD0/MMXU1$MX$TotW", true);
            var editor = new MmsReportRecordEditorViewModel(new MmsReportManager(), record);
            int closed = 0;
            editor.Closed += (s, e) => closed++;

            editor.EditingRecord.Variable = "IED1LD0/MMXU1$MX$Hz";
            editor.CancelCommand.Execute(null);
            Assert.Equal("IED1LD0/MMXU1$MX$TotW", record.Variable);

            editor.EditingRecord.IP = "127.0.0.2";
            editor.ConfirmCommand.Execute(null);
            Assert.Equal("127.0.0.2", record.IP);
            Assert.Equal("IED1LD0/LLN0$BR$brcb01", record.RCB);
            Assert.Equal("IED1LD0/MMXU1$MX$Hz", record.Variable);
            Assert.Equal(2, closed);
        }

        /// <summary>
        /// The settings window's way: the configuration of a .retx is copied by its XML, the IEC
        /// 61850 tab edits a record of the copy, and OK loads the copy's XML into the configuration.
        /// </summary>
        [Fact]
        public void MmsRecordEditedInTheSettingsCopyReachesTheConfiguration()
        {
            var live = new InfoBase();
            var file = XDocument.Load(Data("mms.retx"));
            live.FromXElement(file.XPathSelectElement("/*/RetomsSettings").FirstNode as XElement);
            var copy = new InfoBase();
            copy.FromXElement(live.XSerialize());
            var changed = new List<InfoChangeEventEnum>();
            copy.InfoChangeEvent += (s, e) => changed.Add(e.InfoChangeType);

            var manager = new MmsReportRetomViewModel(null, copy).Manager;
            var editor = new MmsReportRecordEditorViewModel(manager, manager.Records.Single());
            editor.EditingRecord.Variable = "IED1LD0/MMXU1$MX$Hz";
            editor.ConfirmCommand.Execute(null);
            Assert.NotEmpty(changed);
            Assert.Equal("IED1LD0/MMXU1$MX$Hz", new MmsReportRecordEditorViewModel(manager, manager.Records.Single()).EditingRecord.Variable);

            live.FromXElementWithValue(copy.XSerialize());
            var record = live.MmsLogic.MmsReportManager.Records.Single();
            Assert.Equal("127.0.0.1", record.IP);
            Assert.Equal("IED1LD0/LLN0$BR$brcb01", record.RCB);
            Assert.Equal("IED1LD0/MMXU1$MX$Hz", record.Variable);
        }
    }
}
