using System.Collections.Generic;
using DranoVan.RetomConfig.ViewModel;
using DranoVan.RetomConfig.ViewModel.MmsReportDialogs;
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
    }
}
