/*
 * Edits a working copy of the device configuration in a tabbed settings window and applies it to
 * the live configuration on request. LoadData serialises the live configuration into the copy, and
 * the copy's change events set IsInfoChanged, which enables OK, and add change-type flags to a
 * running total. OK, or Yes on closing, stamps those flags onto the copy's XML, loads it into the
 * live configuration and sends it to a connected client. When the device is running, changes to
 * the set of devices, channel collections or output groupings are refused with a message instead.
 * New, Open and Save change only the copy or a .retx file, and closing hides the view while it is
 * set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using CalvaZa;
using CalvaZa.Tools;
using CalvaZa.Tools.Linq;
using RetDriver.Driver.Core;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Extensions;
using DranoVan.Properties;
using System.Xml.XPath;
using DranoVan.Windows.Base;
using static DranoVan.Windows.MainWindowCommands;
using Microsoft.Win32;
using CalvaZa.NotifyPropertyChanged;
using System.IO;
using System.Linq;
using DranoVan.Threading.Communication.Base;
using CalvaZa.Log;
using DranoVan.RetomConfig.View;

namespace DranoVan.RetomConfig.ViewModel
{
    public class RetomConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the mode and tab flags below, hidden from the debugger's variable
        /// view; each is changed only through its property so that bindings are notified.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isSingleTab;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isBasicMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isManualMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _LoadDefaultGroups;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isOnlyRetom61850;

        /// <summary>
        /// Every tab flag except All and AuxDCConfig. Content, ItemsContent and TabItems are all
        /// worked out by bitwise tests against this sequence.
        /// </summary>
        private static readonly IEnumerable<RetomConfigTabContent> _itemsContent = 
            from RetomConfigTabContent x in Enum.GetValues(typeof(RetomConfigTabContent))
            where x != RetomConfigTabContent.All && x != RetomConfigTabContent.AuxDCConfig
            select x;

        /// <summary>
        /// Static, so the tab elements taken from the first view's resources are shared by every
        /// instance of this view model; OnParentChanged fills it only while it is empty.
        /// </summary>
        private static readonly IList<FrameworkElement> _itemsContentElements = new List<FrameworkElement>();

        /// <summary>
        /// Command objects are created on first access to their property and then reused, so the
        /// view always binds to the same instance.
        /// </summary>
        private RelayCommand _newCommand = null;
        private RelayCommand _openCommand = null;
        private RelayCommand _saveCommand = null;
        private RelayCommand _closeCommand = null;
        private RelayCommand _okCommand = null;
        private RelayCommand _helpCommand = null;

        /// <summary>
        /// Tab shown first, pushed to the view by the SelectedTab setter once a view is attached.
        /// </summary>
        private RetomConfigTabContent _selectedTab = RetomConfigTabContent.RetomFinder;
        /// <summary>
        /// Bit mask of the tabs to show; with the default All, every tab element whose flag
        /// overlaps All is listed by TabItems.
        /// </summary>
        private RetomConfigTabContent _tabContent = RetomConfigTabContent.All;

        /// <summary>
        /// Bitwise OR of every change type the copy has reported since the last LoadData; OK and
        /// closing stamp it onto the XML they apply, and it lists the refused kinds of change when
        /// the device is running.
        /// </summary>
        private InfoChangeEventEnum _infoChangeEventEnum = InfoChangeEventEnum.None;
        /// <summary>
        /// Null until a tab is chosen explicitly, after which the SelectedTab setter sets it to
        /// false.
        /// </summary>
        private bool? _isAutoSelectTab = null;
        /// <summary>
        /// Live configuration that edits are applied to; starts as Info.RetomInfo and is replaced
        /// on each LoadData.
        /// </summary>
        private InfoBase _retomInfo = Info.RetomInfo;
        /// <summary>
        /// Working copy bound to the tabs. Its edits reach _retomInfo only through OK or a Yes
        /// answer on closing; after Dispose it is null.
        /// </summary>
        private InfoBase _copuOfInfoModel = null;
        private bool _isInfoChanged = false;
        private bool _isReadOnly = false;
        /// <summary>
        /// Last file chosen in the open or save dialog, used only within that command.
        /// </summary>
        private string _filePath = null;

        /// <summary>
        /// Static and shared by all instances; true only while a file or the live configuration is
        /// being read into the copy, and reset right after the load.
        /// </summary>
        internal static Boolean IsLoadData = false;

        public RetomConfigViewModel()
        {
            // The copy exists from construction on, so the commands and LoadData can use it before
            // a view is attached.
            _copuOfInfoModel = new InfoBase();
            _copuOfInfoModel.InfoChangeEvent += (sender, e) =>
            {
                // Changes reported for IsStarted are ignored, so they neither enable OK nor add to
                // the change flags.
                if (e.PropertyName != "IsStarted")
                {
                    // Flags are ORed, never replaced: an analog-input change followed by a
                    // digital-output change leaves both bits set.
                    _infoChangeEventEnum |= e.InfoChangeType;
                    try
                    {
                        // The flag is set through the base class's Invoke, and any exception from
                        // that call is swallowed so the flag accounting above and the device check
                        // below still run.
                        Invoke(new Action(() =>
                            {
                                // Changes made while no loaded view exists, such as during
                                // LoadData before the window is shown, do not enable OK.
                                if (Parent != null && Parent.IsLoaded)
                                    IsInfoChanged = true;
                            }));
                    }
                    catch { }


                    // Recomputed only when the device collection or one of its items changes. All
                    // returns true on an empty collection, so with no working devices
                    // IsOnlyRetom61850 becomes true.
                    if (e.InfoChangeType == InfoChangeEventEnum.EventRetomInfoRetomsCollectionChanged ||
                        e.InfoChangeType == InfoChangeEventEnum.EventRetomInfoRetomsCollectionItemChanged)
                        IsOnlyRetom61850 = _copuOfInfoModel.WorkingRetoms.All(x => x.Type == RetomTypeEnum._61850);
                }
            };
            // Whichever way the view is set (this property or the attached
            // ViewModelBase.ParentProperty), its tabs and OK command are wired.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Parent")
                    OnParentChanged();
            };
        }


        #region New Command

        /// <summary>
        /// Gets the NewCommand.
        /// </summary>
        public System.Windows.Input.ICommand NewCommand
        {
            get
            {
                if (_newCommand == null)
                {
                    // The predicate of New, Open, Save, Close and Help is always true; only OK
                    // depends on state (CanOK).
                    _newCommand = new RelayCommand(param => this.DoNewSettings(param), param => this.CanNewSettings);
                }
                return _newCommand;
            }
        }

        /// <summary>
        /// Resets the copy to default channel settings while keeping its working devices; the live
        /// configuration is untouched until OK.
        /// </summary>
        public void DoNewSettings(object parameter)
        {
            foreach (var retom in _copuOfInfoModel.WorkingRetoms)
            {
                // Each device's own channels are removed from the four virtual channel collections
                // before those collections are emptied below.
                _copuOfInfoModel.VirtualAnalogOutputChanels.DeleteRetomChanels(retom.RetomAnalogOutputChanels, SourceTypeEnum.Command, true);
                _copuOfInfoModel.VirtualAnalogInputChanels.DeleteRetomChanels(retom.RetomAnalogInputChanels, true);
                _copuOfInfoModel.VirtualDigitalInputs.DeleteRetomChanels(retom.RetomDigitalInputs, true);
                _copuOfInfoModel.VirtualDigitalOutputs.DeleteRetomChanels(retom.RetomDigitalOutputs, true);
            }

            // Emptying the collections before applying defaults means the per-device reset below
            // starts from empty virtual collections instead of adding to leftovers.
            _copuOfInfoModel.VirtualAnalogOutputChanels.Clear();
            _copuOfInfoModel.VirtualAnalogInputChanels.Clear();
            _copuOfInfoModel.VirtualDigitalInputs.Clear();
            _copuOfInfoModel.VirtualDigitalOutputs.Clear();

            // Current and voltage groupings are first set to each device's defaults, then its
            // virtual configuration is reset; every call receives the copy as the model to change.
            foreach (var retom in _copuOfInfoModel.WorkingRetoms)
            {
                retom.SetDefaultCurrentGroup(retom.GetDefaultCurrentGroup(), _copuOfInfoModel);
                retom.SetDefaultVoltageGroup(retom.GetDefaultVoltageGroup(), _copuOfInfoModel);
                retom.ResetVirtualConfigurationToDefault(_copuOfInfoModel);
            }
        }

        public Boolean CanNewSettings { get { return true; } }

        #endregion


        #region Open Command

        /// <summary>
        /// Gets the OpenCommand.
        /// </summary>
        public System.Windows.Input.ICommand OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    _openCommand = new RelayCommand(param => this.DoOpenSettings(param), param => this.CanOpenSettings);
                }
                return _openCommand;
            }
        }

        /// <summary>
        /// Method to invoke when the OpenCommand command is executed.
        /// </summary>
        public void DoOpenSettings(object parameter)
        {
            // Create OpenFileDialog 
            var dlg = new OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.FileName = "NewSettings";
            // The same extension and filter as Save, so files written by Save show up in this
            // dialog.
            dlg.DefaultExt = ".retx";
            dlg.Filter = "Settings File (.retx)|*.retx";

            // Display OpenFileDialog by calling ShowDialog method 
            var result = dlg.ShowDialog();


            // Get the selected file name 
            if (result == true)
            {
                // A cancelled dialog returns before any file access.
                _filePath = dlg.FileName;
            }
            else
                return;

            // A missing file, or one without a RetomsSettings element under its root, leaves the
            // copy unchanged and shows no message. A file that cannot be read shows the error.
            if (!File.Exists(_filePath))
                return;
            try
            {
                var xdoc = XDocument.Load(_filePath);
                // Matches a RetomsSettings element directly under the root, whatever the root is
                // named, which is the layout Save writes.
                var xml = xdoc.XPathSelectElement("/*/RetomsSettings");
                if (xml == null)
                    return;

                // Both load flags stay set only for the duration of the load; the finally block
                // clears them even when loading throws.
                ValueAttribute.LoadValue = true;
                IsLoadData = true;
                // Only the first child node of RetomsSettings is read; Save writes the serialised
                // copy as that element's only child, so a saved file round-trips.
                _copuOfInfoModel.FromXElement(xml.FirstNode as XElement);
            }
            catch (Exception ex)
            {
                DranoVan.Windows.Core.MessageBox.Show(Parent, ex.Message, DranoVan.Windows.Resources.LanguageResource.GetResource(null).Error_Title,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
                IsLoadData = false;
                ValueAttribute.LoadValue = false;
            }

            // Reached only after a successful load, so bindings re-read the copy; the error path
            // returns before this point.
            RaisePropertyChanged(() => CopyOfInfoModel);
        }

        public Boolean CanOpenSettings { get { return true; } }
        #endregion


        #region Save Command

        /// <summary>
        /// Gets the SaveCommand.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => this.DoSaveSettings(param), param => this.CanSaveSettings);
                }
                return _saveCommand;
            }
        }

        /// <summary>
        /// Method to invoke when the SaveCommand command is executed.
        /// </summary>
        public void DoSaveSettings(object parameter)
        {
            // Create SaveFileDialog 
            var dlg = new SaveFileDialog();

            // Set filter for file extension and default file extension 
            dlg.FileName = "NewSettings";
            dlg.DefaultExt = ".retx";
            dlg.Filter = "Settings File (.retx)|*.retx";

            // Display SaveFileDialog by calling ShowDialog method 
            var result = dlg.ShowDialog();


            // Get the selected file name 
            if (result == true)
            {
                _filePath = dlg.FileName;
            }
            else
                return;
            
            if (string.IsNullOrEmpty(_filePath))
                return;

            XDocument xdoc = null;

            // A new file gets a root named retx; an existing file is loaded so that content
            // outside RetomsSettings is kept on save.
            if (!File.Exists(_filePath))
                xdoc = new XDocument(new XElement("retx"));
            else
                xdoc = XDocument.Load(_filePath);

            // The settings element is created under the root when it is absent, for example in a
            // new file.
            var xml = xdoc.XPathSelectElement("/*/RetomsSettings");
            if (xml == null)
            {
                xml = new XElement("RetomsSettings");
                xdoc.Root.Add(xml);
            }
            // Old settings are removed first; otherwise every save would append another serialised
            // copy, and Open, which reads only the first child, would load the oldest one.
            xml.RemoveNodes();

            // Errors from loading an existing file or from saving are not caught here and
            // propagate out of the command.
            xml.Add(_copuOfInfoModel.XSerialize());

            xdoc.Save(_filePath);
        }

        public Boolean CanSaveSettings { get { return true; } }
        #endregion

        #region Close Command
        public System.Windows.Input.ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(param => this.DoClose(param), param => this.CanClose);
                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// Method to invoke when the CloseCommand command is executed.
        /// </summary>
        public void DoClose(object parameter)
        {
            // Flags are cleared without notifications, since the window is about to be hidden and
            // the copy's edits are dropped.
            Parent.IsDataChanged = false;
            _isInfoChanged = false;

            foreach (var retom in _copuOfInfoModel.WorkingRetoms)
            {
                // Any open 61850 settings window of a device in the copy is closed before the view
                // is hidden.
                retom.Close61850SettingsWindow();
            }

            // Driver devices present in the copy but absent from the live configuration by GUID,
            // which are those added during this session.
            var retoms = _copuOfInfoModel.WorkingRetoms.Where(r => r.IsDriver && !_retomInfo.WorkingRetoms.Any(x => x.GUID.Equals(r.GUID))).ToArray();

            if (retoms.Any())
            {
                // Their driver instances are removed on the client only while it is connected; the
                // instance ID is derived from each device's hash code through
                // RetomDriverID.ToGuid.
                if (_retomInfo is Info && ((Info)_retomInfo).Client != null && ((Info)_retomInfo).Client.IsConnected)
                    retoms.ForEach(retom => ((Info)_retomInfo).Client.RemoveRetomDriverInstance(RetomDriverID.ToGuid(retom.GetHashCode())));
            }

            // Hidden, not closed, so the same view can be shown again.
            if (Parent != null)
                Parent.Hide();
        }

        public Boolean CanClose { get { return true; } }
        #endregion

        #region OK Command
        public System.Windows.Input.ICommand OKCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new RelayCommand(param => this.DoOK(param), param => this.CanOK);
                }
                return _okCommand;
            }
        }

        public void DoOK(object parameter)
        {
            try
            {
                // The view reports whether there were pending edits, whichever branch runs below.
                Parent.IsDataChanged = _isInfoChanged;
                // Applied directly when there are edits, the window is editable and the live model
                // is not a running Info; a live model of another InfoBase type always takes this
                // path.
                if (_isInfoChanged && !IsReadOnly && (!(_retomInfo is Info) || !(_retomInfo as Info).IsRunning))
                {
                    // Each device's 61850 settings window is closed and its 61850 settings updated
                    // before the copy is serialised.
                    foreach (var retom in _copuOfInfoModel.WorkingRetoms)
                    {
                        retom.Close61850SettingsWindow();
                        retom.Update61850Settings();
                    }
                   

                    var xml = _copuOfInfoModel.XSerialize();
                    // The accumulated flags replace any InfoChangeType attribute the serialisation
                    // already carries, so the live model sees all change types since LoadData.
                    var changeType = xml.Attribute("InfoChangeType");
                    if (changeType != null)
                        changeType.Value = _infoChangeEventEnum.ToString();
                    else
                        xml.Add(new XAttribute("InfoChangeType", _infoChangeEventEnum));
                    // The stamped XML is loaded into the live model, stored on the view and then
                    // sent to the client; the change flags are not reset here, only in LoadData.
                    _retomInfo.FromXElementWithValue(xml);
                    if (Parent != null)
                        Parent.XMLConfig = xml;

                    SendRetomConfig();

                    _isInfoChanged = false;
                }
                else if ((_retomInfo is Info && ( _retomInfo as Info).IsRunning) || IsReadOnly)
                {
                    // Reached when the live device is running or the window is read-only. Each
                    // kind of change that cannot be applied in that state adds one tab-indented
                    // line between the begin and end texts.
                    var errorCaption = Parent.TryFindResource("RetomIsBusy") as String;
                    var errorMessage = "";
                    var foundError = false;
                    errorMessage += Parent.TryFindResource("RetomIsBusyMessag_TextBegin") as String + "\n";

                    // Each accumulated flag is tested separately; with the analog-input and
                    // digital-output bits set, the message gets exactly those two lines.
                    if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoRetomsCollectionChanged) > 0)
                    {
                        //Working Retoms Changed
                        errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_WorkingRetomsCollectionChange") + "\n";
                        foundError = true;
                    }

                    if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoAnalogOutputChanelsCollectionChanged) > 0)
                    {
                        //Analog Outputs Changed
                        errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_AnalogOutputsCollectionChange") + "\n";
                        foundError = true;
                    }

                    if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoAnalogInputChanelsCollectionChanged) > 0)
                    {
                        //Analog Inputs Changed
                        errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_AnalogInputsCollectionChange") + "\n";
                        foundError = true;
                    }

                    if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoDigitalInputsCollectionChanged) > 0)
                    {
                        //Binary Inputs Changed
                        errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_DigitalInputsCollectionChange") + "\n";
                        foundError = true;
                    }

                    if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoDigitalOutputsCollectionChanged) > 0)
                    {
                        //Binary Outputs Changed
                        errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_DigitalOutputsCollectionChange") + "\n";
                        foundError = true;
                    }

                    // Devices present in both models by GUID are checked for a changed current or
                    // voltage output grouping, which is reported as an analog-output change; each
                    // such device adds its own line.
                    var sameRetoms = _retomInfo.WorkingRetoms.Where(x => CopyOfInfoModel.WorkingRetoms.Any(y => x.GUID.Equals(y.GUID)));

                    if (sameRetoms.Any())
                    {
                        foreach (var retom1 in sameRetoms)
                        {
                            var retom2 = CopyOfInfoModel.WorkingRetoms.Where(x => x.GUID.Equals(retom1.GUID)).First();
                            if (retom1.CurrentOutputsGrouping != retom2.CurrentOutputsGrouping ||
                                retom1.VoltageOutputsGrouping != retom2.VoltageOutputsGrouping)
                            {
                                //Analog Outputs Changed
                                errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_AnalogOutputsCollectionChange") + "\n";
                                foundError = true;
                            }
                        }
                    }

                    // Devices in the live model but missing from the copy count as a
                    // device-collection change; added devices are caught only through the
                    // collection flag above.
                    if (_retomInfo.WorkingRetoms.Select(x => x.GUID).Except(CopyOfInfoModel.WorkingRetoms.Select(x => x.GUID)).Any())
                    {
                        errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_WorkingRetomsCollectionChange") + "\n";
                        foundError = true;
                    }

                    errorMessage += Parent.TryFindResource("RetomIsBusyMessag_TextEnd") as String + "\n";

                    // Any refused change is logged at ERROR level and shown, and the window stays
                    // open with its edits so the user can undo them.
                    if (foundError)
                    {
                        Logging.LogWriteLine(errorMessage, Logging.LogLevelEnum.ERROR, true);
                        Xceed.Wpf.Toolkit.MessageBox
                            .Show(errorMessage, errorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // With nothing refused, the copy is applied as in the first branch, but
                    // without the 61850 steps, and the window is closed.
                    var xml = _copuOfInfoModel.XSerialize();
                    xml.Add(new XAttribute("InfoChangeType", _infoChangeEventEnum));
                    _retomInfo.FromXElementWithValue(xml);
                    if (Parent != null)
                        Parent.XMLConfig = xml;

                    SendRetomConfig();

                    _isInfoChanged = false;
                    if (Parent != null)
                        Parent.Close();
                    return;
                }

                // No pending edits: the window is closed without applying anything.
                if (Parent != null)
                    Parent.Close();
            }
            finally
            {
            }
        }

        /// <summary>
        /// OK is enabled only while the copy has unapplied edits; the IsInfoChanged setter raises
        /// CanExecuteChanged on this command.
        /// </summary>
        public Boolean CanOK { get { return IsInfoChanged; } }
        #endregion // OK Command

        #region Help Command
        public System.Windows.Input.ICommand HelpCommand
        {
            get
            {
                if (_helpCommand == null)
                {
                    _helpCommand = new RelayCommand(param => this.DoHelpCommand(param), param => this.CanHelpCommand);
                }
                return _helpCommand;
            }
        }

        public void DoHelpCommand(object parameter)
        {
            // Raises the standard WPF Help command with the view as its target, so help is handled
            // by whatever binding the view or its ancestors provide.
            ApplicationCommands.Help.Execute(parameter, Parent);
        }

        public Boolean CanHelpCommand { get { return true; } }
        #endregion

        /// <summary>
        /// Closing handler. While a view is set, the closing is always cancelled in the end and the
        /// view is hidden or left open, so the same window is reused.
        /// </summary>
        public void ClosingAction(object sender, CancelEventArgs e)
        {
            // The Yes/No/Cancel prompt appears only with pending edits in an editable window;
            // otherwise the code drops through to hiding the view.
            if (_isInfoChanged && !IsReadOnly)
            {
                var caption = Parent.TryFindResource("MessageBox_DataChanged_Caption") as String;
                var message = Parent.TryFindResource("MessageBox_DataChanged_Message") as String;
                var result = Windows.Core.MessageBox.Show(Parent, message, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                switch (result)
                {
                    case MessageBoxResult.Yes:
                        Parent.IsDataChanged = _isInfoChanged;
                        // Yes with a live model that is not running: the copy is applied and sent,
                        // then the final block below hides the view.
                        if (_isInfoChanged && !IsReadOnly && (!(_retomInfo is Info) || !(_retomInfo as Info).IsRunning))
                        {
                            var xml = _copuOfInfoModel.XSerialize();
                            xml.Add(new XAttribute("InfoChangeType", _infoChangeEventEnum));
                            _retomInfo.FromXElementWithValue(xml);
                            if (Parent != null)
                                Parent.XMLConfig = xml;

                            // As on OK: the client gets the live info just updated.
                            SendRetomConfig();

                            _isInfoChanged = false;
                        }
                        else if (_retomInfo is Info && (_retomInfo as Info).IsRunning)
                        {
                            // Yes while the device is running: the same checks as on OK decide
                            // whether the edits can be applied.
                            var errorCaption = Parent.TryFindResource("RetomIsBusy") as String;
                            var errorMessage = "";
                            var foundError = false;
                            errorMessage += Parent.TryFindResource("RetomIsBusyMessag_TextBegin") as String + "\n";

                            if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoRetomsCollectionChanged) > 0)
                            {
                                //Working Retoms Changed
                                errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_WorkingRetomsCollectionChange") + "\n";
                                foundError = true;
                            }

                            if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoAnalogOutputChanelsCollectionChanged) > 0)
                            {
                                //Analog Outputs Changed
                                errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_AnalogOutputsCollectionChange") + "\n";
                                foundError = true;
                            }

                            if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoAnalogInputChanelsCollectionChanged) > 0)
                            {
                                //Analog Inputs Changed
                                errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_AnalogInputsCollectionChange") + "\n";
                                foundError = true;
                            }

                            if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoDigitalInputsCollectionChanged) > 0)
                            {
                                //Binary Inputs Changed
                                errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_DigitalInputsCollectionChange") + "\n";
                                foundError = true;
                            }

                            if ((_infoChangeEventEnum & InfoChangeEventEnum.EventRetomInfoDigitalOutputsCollectionChanged) > 0)
                            {
                                //Binary Outputs Changed
                                errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_DigitalOutputsCollectionChange") + "\n";
                                foundError = true;
                            }

                            var sameRetoms = _retomInfo.WorkingRetoms.Where(x => CopyOfInfoModel.WorkingRetoms.Any(y => x.GUID.Equals(y.GUID)));

                            if (sameRetoms.Count() > 0)
                            {
                                foreach (var retom1 in sameRetoms)
                                {
                                    var retom2 = CopyOfInfoModel.WorkingRetoms.Where(x => x.GUID.Equals(retom1.GUID)).First();
                                    if (retom1.CurrentOutputsGrouping != retom2.CurrentOutputsGrouping ||
                                        retom1.VoltageOutputsGrouping != retom2.VoltageOutputsGrouping)
                                    {
                                        //Analog Outputs Changed
                                        errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_AnalogOutputsCollectionChange") + "\n";
                                        foundError = true;
                                    }
                                }
                            }

                            if (_retomInfo.WorkingRetoms.Select(x => x.GUID).Except(CopyOfInfoModel.WorkingRetoms.Select(x => x.GUID)).Count() > 0)
                            {
                                errorMessage += "\t" + Parent.TryFindResource("RetomIsBusyMessag_WorkingRetomsCollectionChange") + "\n";
                                foundError = true;
                            }

                            errorMessage += Parent.TryFindResource("RetomIsBusyMessag_TextEnd") as String + "\n";

                            if (foundError)
                            {
                                Logging.LogWriteLine(errorMessage, Logging.LogLevelEnum.ERROR, true);
                                Xceed.Wpf.Toolkit.MessageBox
                                            .Show(errorMessage, errorCaption, MessageBoxButton.OK, MessageBoxImage.Error);

                                // Refused changes cancel the closing and leave the window shown
                                // with its edits.
                                e.Cancel = true;
                                return;
                            }

                            var xml = _copuOfInfoModel.XSerialize();
                            xml.Add(new XAttribute("InfoChangeType", _infoChangeEventEnum));
                            _retomInfo.FromXElementWithValue(xml);
                            if (Parent != null)
                                Parent.XMLConfig = xml;

                            // Sent directly to the client whenever it is connected, without the
                            // LoadXmlData check that SendRetomConfig makes; BasePoolException is
                            // shown in a message box.
                            if (_retomInfo is Info && (_retomInfo as Info).Client != null && (_retomInfo as Info).Client.IsConnected)
                            {
                                try
                                {
                                    new Func<Info>(() => (Info)_retomInfo).Invoke().Client.SetRetomConfig(_retomInfo.XSerialize());
                                }
                                catch (BasePoolException ex)
                                {
                                    DranoVan.Windows.Core.MessageBox.Show(Parent, string.Format("{0}", ex.Message), ex.ExceptionTitle,
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }

                            // Hidden here and the closing cancelled, returning before the final
                            // block below.
                            _isInfoChanged = false;
                            if (Parent != null)
                            {
                                Parent.Hide();
                                e.Cancel = true;
                            }
                            return;
                        }
                        break;
                    // Cancel keeps the window shown; the final block sees e.Cancel already set and
                    // does not hide it.
                    case MessageBoxResult.Cancel:
                        e.Cancel = true;
                        break;
                    // No drops the edits for the view: it is hidden and reports no data change,
                    // while the copy keeps its edits.
                    case MessageBoxResult.No:
                        Parent.IsDataChanged = false;
                        if (Parent != null)
                        {
                            Parent.Hide();
                            e.Cancel = true;
                        }
                        break;
                }
            }

            // If nothing cancelled the closing, the view is hidden; the closing is cancelled in
            // every case where a view is set, so only without a view does the window actually
            // close.
            if (Parent != null)
            {
                if (!e.Cancel)
                    Parent.Hide();

                e.Cancel = true;
            }
        }

        /// <summary>
        /// Fills the copy from the live configuration and sets the window's modes before it is
        /// shown; optional parameters can then change one device's output grouping.
        /// </summary>
        internal void LoadData(Boolean isReadOnly, RetomConfigTabContent selectedTab, Boolean isAdvancedMode, 
            Boolean manualMode, InfoBase retomInfo = null, SinglHardwareSettingsParam? parameters = null)
        {
            // After Dispose the copy is null and loading does nothing.
            if (_copuOfInfoModel == null)
                return;

            IsReadOnly = isReadOnly;
            SelectedTab = selectedTab;

            // Without an explicit model, the shared live model from Info.GetInfo is used, and it
            // is the one OK later updates.
            if (retomInfo == null)
                _retomInfo = Info.GetInfo();
            else
                _retomInfo = retomInfo;

            var xml = _retomInfo.XSerialize();
            // The attribute carries the flags from before the reset below, replacing any value the
            // serialisation produced.
            var changeType = xml.Attribute("InfoChangeType");
            if (changeType != null)
                changeType.Value = _infoChangeEventEnum.ToString();
            else
                xml.Add(new XAttribute("InfoChangeType", _infoChangeEventEnum));

            // Load flags are set around the load into the copy and cleared right after it.
            ValueAttribute.LoadValue = true;
            IsLoadData = true;
            _copuOfInfoModel.FromXElement(xml);
            IsLoadData = false;
            ValueAttribute.LoadValue = false;

            // Loading raises change events that can mark the copy as changed. They are reset here
            // so a freshly opened window starts clean, OK stays disabled and only the edits of
            // this session count as changes.
            IsInfoChanged = false;
            _infoChangeEventEnum = InfoChangeEventEnum.None;

            IsAdvancedMode = isAdvancedMode;
            IsManualMode = manualMode;

            // Only current and voltage sources are handled, and only when both a grouping and a
            // device are given and that device is found by GUID in the copy.
            if (parameters != null)
            {
                switch (parameters.Value.SourceType)
                {
                    case SourceTypeEnum.Current:
                        if (parameters.Value.VirtualOutputConfig != null && parameters.Value.SelectedRetom != null)
                        {
                            var r = _copuOfInfoModel.WorkingRetoms.FirstOrDefault(x => x.GUID.Equals(parameters.Value.SelectedRetom.GUID));
                            if (r != null)
                            {
                                // A different requested grouping becomes the device's current
                                // group and resets its virtual analog outputs; IsInfoChanged set
                                // to true enables OK even though the user has edited nothing.
                                if (r.CurrentOutputsGrouping != parameters.Value.VirtualOutputConfig)
                                {
                                    r.SetDefaultCurrentGroup(parameters.Value.VirtualOutputConfig.Value, _copuOfInfoModel);
                                    r.ResetVirtualAnalogOutputsToDefault(_copuOfInfoModel);
                                    IsInfoChanged = true;
                                }
                            }
                        }
                        break;
                    case SourceTypeEnum.Voltage:
                        if (parameters.Value.VirtualOutputConfig != null && parameters.Value.SelectedRetom != null)
                        {
                            var r = _copuOfInfoModel.WorkingRetoms.FirstOrDefault(x => x.GUID.Equals(parameters.Value.SelectedRetom.GUID));
                            if (r != null)
                            {
                                // Same as the current case, applied to the voltage grouping.
                                if (r.VoltageOutputsGrouping != parameters.Value.VirtualOutputConfig)
                                {
                                    r.SetDefaultVoltageGroup(parameters.Value.VirtualOutputConfig.Value, _copuOfInfoModel);
                                    r.ResetVirtualAnalogOutputsToDefault(_copuOfInfoModel);
                                    IsInfoChanged = true;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        #region Data Properties

        /// <summary>
        /// Exposes the copy through IInfo. The private setter is used only in design mode; a
        /// different instance gets its own change handler and the device flag is recomputed.
        /// </summary>
        public IInfo CopyOfInfoModel
        {
            get { return _copuOfInfoModel; }
            private set
            {
                if (_copuOfInfoModel != value)
                {
                    _copuOfInfoModel = value as InfoBase;
                    // Unlike the constructor's handler, this one has no IsStarted filter, sets the
                    // flag without Invoke and recomputes IsOnlyRetom61850 on every event.
                    _copuOfInfoModel.InfoChangeEvent += (sender, e) =>
                    {
                        _infoChangeEventEnum |= e.InfoChangeType;

                        if (Parent != null && Parent.IsLoaded)
                            IsInfoChanged = true;

                        IsOnlyRetom61850 = _copuOfInfoModel.WorkingRetoms.All(x => x.Type == RetomTypeEnum._61850);
                    };

                    IsOnlyRetom61850 = _copuOfInfoModel.WorkingRetoms.All(x => x.Type == RetomTypeEnum._61850);
                    RaisePropertyChanged(() => CopyOfInfoModel);
                }
            }
        }

        /// <summary>
        /// The dirty flag of the copy; any change notifies bindings and re-evaluates OK's enabled
        /// state.
        /// </summary>
        public Boolean IsInfoChanged
        {
            get { return _isInfoChanged; }
            set
            {
                if (_isInfoChanged != value)
                {
                    _isInfoChanged = value;
                    RaisePropertyChanged(() => IsInfoChanged);
                    if (_okCommand != null)
                        _okCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RetomConfigTabContent Content
        {
            get { return _tabContent; }
            set
            {
                if (_tabContent != value)
                {
                    _tabContent = value;

                    RaisePropertyChanged(() => Content);
                    // True when exactly one member of _itemsContent has all of its bits in
                    // Content: the first Any requires at least one match and Skip(1).Any rules out
                    // a second.
                    IsSingleTab = _itemsContent.Where(x => (x & _tabContent) == x).Any() && !_itemsContent.Where(x => (x & _tabContent) == x).Skip(1).Any();

                    RaisePropertyChanged(() => ItemsContent);
                    RaisePropertyChanged(() => TabItems);
                }
            }
        }

        public IEnumerable<RetomConfigTabContent> ItemsContent
        {
            get
            {
                // Tab flags that share at least one bit with Content; All is already absent from
                // _itemsContent.
                return _itemsContent.Where(x => x != RetomConfigTabContent.All && (x & Content) > 0);
            }
        }

        public IEnumerable<FrameworkElement> TabItems
        {
            get
            {
                // Tab elements whose Tag, set in OnParentChanged, shares at least one bit with
                // Content.
                return _itemsContentElements.Where(x => ((RetomConfigTabContent)x.Tag & Content) > 0);
            }
        }

        /// <summary>
        /// Typed view over the base Parent; null when the base parent is not a RetomConfigView.
        /// </summary>
        [NoMagic]
        public new RetomConfigView Parent
        {
            get { return base.Parent as RetomConfigView; }
            set { base.Parent = value; }
        }

        /// <summary>
        /// Runs whenever Parent changes. It collects the tab elements from the view's resources
        /// once, gives the view the OK command and, in design mode, shows the live model.
        /// </summary>
        private void OnParentChanged()
        {
                if (Parent != null)
                {
                    // Filled only while the shared list is empty; resources that are missing or
                    // are not FrameworkElements are skipped, so the list can hold fewer than seven
                    // tabs.
                    if (_itemsContentElements.Count == 0)
                    {
                        if (Parent.Resources.Contains("PART_RetomFinderTab"))
                        {
                            var item = Parent.Resources["PART_RetomFinderTab"] as FrameworkElement;
                            if (item != null)
                            {
                                _itemsContentElements.Add(item);
                                // The Tag holds the element's tab flag; TabItems filters on it.
                                item.Tag = RetomConfigTabContent.RetomFinder;
                            }
                        }

                        if (Parent.Resources.Contains("PART_RetomGeneralTab"))
                        {
                            var item = Parent.Resources["PART_RetomGeneralTab"] as FrameworkElement;
                            if (item != null)
                            {
                                _itemsContentElements.Add(item);
                                item.Tag = RetomConfigTabContent.RetomConfig;
                            }
                        }

                        if (Parent.Resources.Contains("PART_RetomAnalogOutputsTab"))
                        {
                            var item = Parent.Resources["PART_RetomAnalogOutputsTab"] as FrameworkElement;
                            if (item != null)
                            {
                                _itemsContentElements.Add(item);
                                item.Tag = RetomConfigTabContent.AnalogOutputsConfig;
                            }
                        }

                        if (Parent.Resources.Contains("PART_RetomAnalogInputsTab"))
                        {
                            var item = Parent.Resources["PART_RetomAnalogInputsTab"] as FrameworkElement;
                            if (item != null)
                            {
                                _itemsContentElements.Add(item);
                                item.Tag = RetomConfigTabContent.AnalogInputsConfig;
                            }
                        }

                        if (Parent.Resources.Contains("PART_RetomBinaryInputsTab"))
                        {
                            var item = Parent.Resources["PART_RetomBinaryInputsTab"] as FrameworkElement;
                            if (item != null)
                            {
                                _itemsContentElements.Add(item);
                                item.Tag = RetomConfigTabContent.DigitalInputsConfig;
                            }
                        }

                        if (Parent.Resources.Contains("PART_RetomBinaryOutputsTab"))
                        {
                            var item = Parent.Resources["PART_RetomBinaryOutputsTab"] as FrameworkElement;
                            if (item != null)
                            {
                                _itemsContentElements.Add(item);
                                item.Tag = RetomConfigTabContent.DigitalOutputsConfig;
                            }
                        }

                        if (Parent.Resources.Contains("PART_IEC61850Tab"))
                        {
                            var item = Parent.Resources["PART_IEC61850Tab"] as FrameworkElement;
                            if (item != null)
                            {
                                _itemsContentElements.Add(item);
                                item.Tag = RetomConfigTabContent.IEC61850Config;
                            }
                        }

                        RaisePropertyChanged(() => TabItems);
                    }

                    // The view receives the same lazily created OK command object that bindings
                    // use.
                    if (Parent != null)
                        Parent.OKCommand = OKCommand;
                }

                // In the designer, the live model is shown as the copy through the private setter
                // so the tabs display data.
                if (CalvaZa.Tools.DesignMode.IsInDesignMode)
                {
                    CopyOfInfoModel = Info.RetomInfo;
                }
        }


        public RetomConfigTabContent SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                if (_selectedTab != value)
                {
                    // Any explicit tab change turns automatic tab selection off.
                    IsAutoSelectTab = false;
                    _selectedTab = value;
                    // The view is updated only when set and when the new value is not zero.
                    if (Parent != null && _selectedTab != 0) Parent.SelectedTab = value;
                    RaisePropertyChanged(() => SelectedTab);
                }
            }
        }

        /// <summary>
        /// Three states: null until the first explicit tab selection, after which SelectedTab sets
        /// it to false.
        /// </summary>
        public Boolean? IsAutoSelectTab
        {
            get { return _isAutoSelectTab; }
            set
            {
                if (_isAutoSelectTab != value)
                {
                    _isAutoSelectTab = value;
                    RaisePropertyChanged(() => IsAutoSelectTab);
                }
            }
        }

        public Boolean IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    RaisePropertyChanged(() => IsReadOnly);
                }
            }
        }

        /// <summary>
        /// Stored as the inverse of IsBasicMode, so setting it raises both IsBasicMode and
        /// IsAdvancedMode notifications.
        /// </summary>
        public Boolean IsAdvancedMode
        {
            get { return !IsBasicMode; }
            set
            {
                if (IsAdvancedMode != value)
                {
                    IsBasicMode = !value;
                    RaisePropertyChanged(() => IsAdvancedMode);
                }
            }
        }

        public Boolean IsSingleTab
        {
            get { return _isSingleTab; }
            private set
            {
                if (_isSingleTab != value)
                {
                    _isSingleTab = value;
                    RaisePropertyChanged(() => IsSingleTab);
                }
            }
        }

        public Boolean IsBasicMode
        {
            get { return _isBasicMode; }
            set
            {
                if (_isBasicMode != value)
                {
                    _isBasicMode = value;
                    RaisePropertyChanged(() => IsBasicMode);
                }
            }
        }

        public Boolean IsManualMode
        {
            get { return _isManualMode; }
            set
            {
                if (_isManualMode != value)
                {
                    _isManualMode = value;
                    RaisePropertyChanged(() => IsManualMode);
                }
            }
        }


        /// <summary>
        /// Only stored and notified here; nothing in this class reads it.
        /// </summary>
        public Boolean LoadDefaultGroups
        {
            get { return _LoadDefaultGroups; }
            set
            {
                if (_LoadDefaultGroups != value)
                {
                    _LoadDefaultGroups = value;
                    RaisePropertyChanged(() => LoadDefaultGroups);
                }
            }
        }

        public Boolean IsOnlyRetom61850
        {
            get { return _isOnlyRetom61850; }
            set
            {
                if (_isOnlyRetom61850 != value)
                {
                    _isOnlyRetom61850 = value;
                    RaisePropertyChanged(() => IsOnlyRetom61850);
                }
            }
        }

        #endregion Data Properties


        #region Tools

        /// <summary>
        /// Sends the live model's serialisation, which by then already holds the applied copy, to
        /// the connected client.
        /// </summary>
        private void SendRetomConfig()
        {
            var retomInfo = _retomInfo as Info;
            // Skipped when the live model is not an Info, has no client, is disconnected or has
            // LoadXmlData set; only BasePoolException is caught and shown, other exceptions
            // propagate.
            if (retomInfo != null && retomInfo.Client != null && retomInfo.Client.IsConnected && !retomInfo.LoadXmlData)
            {
                try
                {
                    retomInfo.Client.SetRetomConfig(_retomInfo.XSerialize());
                }
                catch (BasePoolException ex)
                {
                    DranoVan.Windows.Core.MessageBox.Show(Parent, string.Format("{0}", ex.Message), ex.ExceptionTitle,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        #endregion


        /// <summary>
        /// The base class is disposed first, then the copy.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (_copuOfInfoModel != null)
                {
                    _copuOfInfoModel.Dispose();
                    // Clearing the reference makes a later LoadData return early.
                    _copuOfInfoModel = null;
                }
            }
        }
    }
}
