using System.Windows.Input;
using Dynamics.Frameworks.Relay.ComponentModel;
using DranoVan.RetomConfig.View.MmsReportDialog;
using DranoVan.Windows.Base;
using RetDriver.Info.Base;
using RetDriver.Info.Mms;

namespace DranoVan.RetomConfig.ViewModel.MmsReportDialogs
{
    /// <summary>
    /// The MMS report settings of the IEC 61850 tab: the report manager of the configuration and
    /// the editing of one of its records in the record editor.
    /// </summary>
    public class MmsReportRetomViewModel : NotificationBaseObject
    {
        private ICommand _EditRecordCommand;

        public MmsReportRetomViewModel(IEC61850InfoViewModel owner, InfoBase retomInfo)
        {
            Owner = owner;
            RetomInfo = retomInfo;
        }

        public IEC61850InfoViewModel Owner { get; private set; }
        public InfoBase RetomInfo { get; private set; }
        /// <summary>The report manager of the configuration the tab edits (the settings' copy).</summary>
        public MmsReportManager Manager => RetomInfo?.MmsLogic.MmsReportManager;

        /// <summary>
        /// Opens the record given as parameter in the record editor; Confirm there writes it back.
        /// </summary>
        public ICommand EditRecordCommand => _EditRecordCommand = _EditRecordCommand
            ?? new RelayCommand(record => new MmsReportRecordEditorWindow(Manager, (MmsReportVariablePathManagerRecord)record).ShowDialog(),
                record => record is MmsReportVariablePathManagerRecord);
    }
}
