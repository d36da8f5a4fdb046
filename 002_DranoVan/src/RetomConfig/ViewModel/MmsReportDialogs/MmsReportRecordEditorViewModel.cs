/*
 * Lets a dialog edit a working copy of a report record and writes the copy back only on confirm.
 * The constructor builds EditingRecord from the text of Record's path, so the two picker commands
 * change only the copy. Confirm copies IP, RCB and Variable onto Record and then raises Closed,
 * while cancel raises Closed without touching Record. The variable picker is scoped by whatever
 * RCB the copy holds at that moment.
 */
using Dynamics.Frameworks.Relay.ComponentModel;
using RetDriver.Info.Mms;
using DranoVan.IecExplorer;
using DranoVan.Windows.Base;
using System;
using System.Windows.Input;

namespace DranoVan.RetomConfig.ViewModel.MmsReportDialogs
{
    public class MmsReportRecordEditorViewModel : NotificationBaseObject
    {
        private ICommand _ConfirmCommand;
        private ICommand _CancelCommand;
        private ICommand _SelectRCBCommand;
        private ICommand _SelectVariableCommand;

        public MmsReportRecordEditorViewModel(MmsReportManager manager, MmsReportVariablePathManagerRecord record)
        {
            Manager = manager;
            Record = record;
            // Separate copy made by reparsing Record.Path as a string with the false flag, so
            // edits stay off Record until confirm.
            EditingRecord = new MmsReportVariablePathManagerRecord(new Dynamics.Frameworks.MMS.Base.MmsReportVariablePath(record.Path.ToString()), false);
        }
        public MmsReportManager Manager { get; private set; }
        public MmsReportVariablePathManagerRecord Record { get; private set; }
        public MmsReportVariablePathManagerRecord EditingRecord { get; private set; }
        public event EventHandler Closed;

        #region Commands
        /// <summary>
        /// Created on first access and cached in the backing field, so bindings always get the same
        /// command instance.
        /// </summary>
        public ICommand ConfirmCommand => _ConfirmCommand = _ConfirmCommand ?? new RelayCommand((_) => ConfirmCommandEval());

        private void ConfirmCommandEval()
        {
            Record.IP = EditingRecord.IP;
            Record.RCB = EditingRecord.RCB;
            Record.Variable = EditingRecord.Variable;
            // Raised after the three assignments, so Closed handlers already see the updated
            // Record.
            Close();
        }
        public ICommand CancelCommand => _CancelCommand = _CancelCommand ?? new RelayCommand((_) => Close());

        private void Close()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public ICommand SelectRCBCommand => _SelectRCBCommand = _SelectRCBCommand ?? new RelayCommand((_) => SelectRCBCommandEval());

        private void SelectRCBCommandEval()
        {
            var Result = IecExplorer.IecExplorer.Show(selectionMode: IecSelectionModes.ManufacturingReport, attributeCategory: IecAttributeCategories.FunctionalConstraint, ipAddress: EditingRecord.IP);
            // A null or empty result leaves the current RCB as it was.
            if (!string.IsNullOrEmpty(Result))
            {
                EditingRecord.RCB = Result;
            }
        }
        public ICommand SelectVariableCommand => _SelectVariableCommand
            = _SelectVariableCommand
            ?? new RelayCommand((context) => SelectVariableCommandEval(context));

        private void SelectVariableCommandEval(object context)
        {
            // The logical device is taken from the copy's current RCB through GetIEDLD, and the
            // same RCB is passed as the control block to narrow the choice.
            var Result = IecExplorer.IecExplorer.Show(
                selectionMode: IecSelectionModes.DataAttribute,
                attributeCategory: IecAttributeCategories.ManufacturingReport,
                ipAddress: EditingRecord.IP,
                logicalDevice: Dynamics.Frameworks.MMS.MmsHelper.GetIEDLD(EditingRecord.RCB, true),
                controlBlock: EditingRecord.RCB);
            if (!string.IsNullOrEmpty(Result))
            {
                EditingRecord.Variable = Result;
            }
        }
        #endregion
    }
}
