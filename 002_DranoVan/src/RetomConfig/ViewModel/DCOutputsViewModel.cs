/*
 * Drives the auxiliary DC output controls. Two commands take an AnalogOutputInfo channel, find its
 * parent Retom and pass it to ChangeRetomAuxSettings, which writes the channel's on/off state and
 * magnitude to the device driver. Before writing, that method matches the Retom by GUID against
 * the working list of the shared RetDriver.Info instance. If the Retom is missing there or its
 * driver is not connected, the user is asked to confirm; on OK this view model's info is
 * serialized to XML, loaded into the shared instance and sent to a connected client. The switch-on
 * command is guarded by _isSwitchONCheckedCommand, which the cancel, success, error and
 * caught-exception paths clear again.
 */
using CalvaZa.Log;
using RetDriver.Driver.Core;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Commands;
using RetDriver.Info.ViewModel;
using DranoVan.RetomConfig.Resources;
using DranoVan.Threading.Communication.Base;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace DranoVan.RetomConfig.ViewModel
{
    public class DCOutputsViewModel : InfoModelViewModel
    {
        #region Props
        public override IInfo InfoModel
        {
            get
            {
                return base.InfoModel;
            }
        }
        /// <summary>
        /// Null when no _retominfomodel is set; otherwise it is that model's working Retom list.
        /// </summary>
        public IList<Retom> WorkingRetomList
        {
            get
            {
                if (_retominfomodel != null)
                    return _retominfomodel.WorkingRetoms;

                return null;
            }
        }
        public void SwitchONChecked(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Commands

        #region SwitchONChecked

        /// <summary>
        /// Lazily created. The execute delegate sets _isSwitchONCheckedCommand under _lockObject
        /// and drops the call if the flag is already set, so a second toggle is ignored until the
        /// pending one finishes or fails.
        /// </summary>
        public ICommand SwitchONCheckedCommand
        {
            get
            {
                if (_switchONCheckedCommand == null)
                {
                    _switchONCheckedCommand = new RelayCommand(
                        param =>
                        {
                            // The test and the set happen inside one lock so that two
                            // near-simultaneous invocations cannot both pass the check.
                            lock (_lockObject)
                            {
                                if (_isSwitchONCheckedCommand == true)
                                    return;
                                _isSwitchONCheckedCommand = true;
                            }
                            DoSwitchONCheckedCommand(param);
                        },
                            param => CanSwitchONCheckedCommand(param)
                    );
                }

                return _switchONCheckedCommand;
            }
        }
        private RelayCommand _switchONCheckedCommand = null;
        /// <summary>
        /// Each early return clears the busy flag itself, because ChangeRetomAuxSettings, which
        /// clears it otherwise, is not reached.
        /// </summary>
        public void DoSwitchONCheckedCommand(object parameter)
        {
            var chanel = parameter as AnalogOutputInfo;
            if (chanel == null)
            {
                _isSwitchONCheckedCommand = false;
                return;
            }
            var retom = chanel.ParentRetom;
            if (retom == null)
            {
                _isSwitchONCheckedCommand = false;
                return;
            }
            ChangeRetomAuxSettings(retom);
        }
        public bool CanSwitchONCheckedCommand(object parameter)
        {
            return true;
        }

        #endregion //SwitchONChecked

        #region ValueChange

        /// <summary>
        /// Unlike the switch command, this one takes no busy flag, so magnitude edits may overlap a
        /// pending write.
        /// </summary>
        public ICommand ValueChangeCommand
        {
            get
            {
                if (_valueChangeCommand == null)
                {
                    _valueChangeCommand = new RelayCommand(
                        param => DoValueChangeCommand(param),
                            param => CanValueChangeCommand(param)
                    );
                }

                return _valueChangeCommand;
            }
        }
        private RelayCommand _valueChangeCommand = null;
        public void DoValueChangeCommand(object parameter)
        {
            var chanel = parameter as AnalogOutputInfo;
            if (chanel == null)
                return;
            var retom = chanel.ParentRetom;
            // Value changes on a disabled channel are not sent to the device from here.
            if (retom == null || chanel.IsEnabled != true)
                return;
            ChangeRetomAuxSettings(retom);
        }
        /// <summary>
        /// Disables the command for parameters that are not channels and for channels whose
        /// IsEnabled is false or null.
        /// </summary>
        public bool CanValueChangeCommand(object parameter)
        {
            var chanel = parameter as AnalogOutputInfo;
            if (chanel == null)
                return false;
            return chanel.IsEnabled == true;
        }

        #endregion //ValueChange

        #endregion //Commands
        private readonly object _lockObject = new object();
        private bool _isSwitchONCheckedCommand = false;
        /// <summary>
        /// Resolves the Retom against the shared info, optionally confirms and loads the
        /// configuration, then queues a driver write through RetomCommands.ConnectCommand.
        /// </summary>
        private void ChangeRetomAuxSettings(Retom retom)
        {
            var _retomInfo = RetDriver.Info.Info.GetInfo();
            if (retom == null)
                return;
            // The channel is read from the Retom passed in, before that Retom may be replaced
            // below by the shared instance, so its IsEnabled and Magnitude are the values written.
            var chanel = retom.RetomAuxDCChanels.First();
            Retom retomOld = null;
            try
            {
                // Single throws when no Retom or more than one shares the GUID; the empty catch
                // then leaves retomOld null, which leads into the confirmation branch.
                retomOld = _retomInfo.WorkingRetoms.Single(p => p.GUID == retom.GUID);
                retom = retomOld;
            }
            catch { }
            // Also reached when the Retom is in the shared list but disconnected. The prompt is
            // shown only if InfoModel is an InfoBase and a Parent exists to look up the resources;
            // otherwise execution goes straight to the driver write.
            if (retomOld == null || retom.Driver.IsConnected == false)
            {
                if ((InfoModel as InfoBase) != null)
                {
                    if (this.Parent != null)
                    {
                        var text = ((FrameworkElement)this.Parent).FindResource("DCOutputs_AlertMessage_SwitchON_MessageBox_Text") as string;
                        var title = ((FrameworkElement)this.Parent).FindResource("DCOutputs_AlertMessage_SwitchON_MessageBox_Title") as string;
                        // For RetomSN 123 the placeholder %N% becomes "№123"; for 0 or less it is
                        // removed.
                        if (retom.RetomSN > 0)
                            text = text.Replace("%N%", "№" + retom.RetomSN.ToString());
                        else
                            text = text.Replace("%N%", "");
                        MessageBoxResult result = MessageBox.Show(
                            null,
                            text, title,
                            MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        if (result == MessageBoxResult.OK)
                        {
                            // The whole configuration of this view model is serialized once and
                            // used for both loading and sending.
                            var xml = (InfoModel as InfoBase).ToXElement();
                            if (retomOld == null)
                            {
                                // LoadValue is switched on only around FromXElement. After
                                // loading, the Retom is looked up again by GUID so the write below
                                // targets the newly loaded instance.
                                ValueAttribute.LoadValue = true;
                                _retomInfo.FromXElement(xml);
                                ValueAttribute.LoadValue = false;
                                try
                                {
                                    retomOld = _retomInfo.WorkingRetoms.Single(p => p.GUID == retom.GUID);
                                    retom = retomOld;
                                }
                                catch { }
                            }
                            try
                            {
                                // Sending is skipped without a connected client, and a failure
                                // here is only logged, so the driver write still follows.
                                if (_retomInfo.Client != null && _retomInfo.Client.IsConnected)
                                    _retomInfo.Client.SetRetomConfig(xml);
                            }
                            catch (Exception e)
                            {
                                Logging.LogWriteException(e);
                            }
                        }
                        else
                        {
                            // Declining turns the channel off again so the UI no longer shows it
                            // enabled, and ends the attempt without touching the driver.
                            chanel.IsEnabled = false;
                            _isSwitchONCheckedCommand = false;
                            return;
                        }
                    }
                }
            }
            try
            {
                // The success callback writes only if the driver is connected by then. It passes
                // the channel state, the shared StartOff and FaultOff flags (null counts as false)
                // and the magnitude, and it clears the busy flag in either case.
                _retomInfo.RetomCommands.ConnectCommand((InfoCommands commands) =>
                {
                    if (retom.Driver.IsConnected)
                        retom.Driver.SetAuxDCSettings(chanel.IsEnabled == true, _retomInfo.StatusInfo.AuxDCStartOff == true, _retomInfo.StatusInfo.AuxDCFaultOff == true, chanel.Magnitude.Value);
                    _isSwitchONCheckedCommand = false;
                },
                (error) =>
                {
                    // The error callback is marshalled to the UI thread before it changes the
                    // channel and shows the message. When there is an inner exception, its message
                    // is appended after a colon and newline.
                    this.Invoke(() =>
                    {
                        chanel.IsEnabled = false;
                        Logging.LogWriteException(error);
                        MessageBox.Show(
                            null,
                            error.InnerException != null ? string.Format("{0}:\n{1}", error.Message, error.InnerException.Message) : error.Message,
                            error.ExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        _isSwitchONCheckedCommand = false;
                    });
                });
            }
            catch (BasePoolException ep)
            {
                // Exceptions thrown synchronously by ConnectCommand get the same handling as the
                // error callback: the channel is switched off, the error is shown and the flag is
                // cleared.
                chanel.IsEnabled = false;
                MessageBox.Show(
                            null,
                            ep.Message,
                            ep.ExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                _isSwitchONCheckedCommand = false;
            }
            catch (InfoException ex)
            {
                // Same handling for InfoException, except that the dialog uses the localized error
                // title.
                chanel.IsEnabled = false;
                MessageBox.Show(
                            null,
                            ex.Message,
                            RetomConfigLocalization.Message.ErrorTitle.GetValue(), MessageBoxButton.OK, MessageBoxImage.Error);
                _isSwitchONCheckedCommand = false;
            }
        }

    }
}
