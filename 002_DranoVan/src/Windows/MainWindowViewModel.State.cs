/*
 * Holds the main window view model's shared state: flags that drive command availability, the
 * shared Info object and the window placement values stored in MainWindowModel. The constructor
 * reads the message client's current busy state and then subscribes to its busy and free events;
 * both paths re-raise the CanStart, CanStop and CanConnect notifications. LoadFinderPlugins
 * creates one finder client from exported types, starts an access check for every working retom on
 * each client whose service check passes, and signals _isFindComplite from the result callback.
 * The support-error checks combine program-type rules with the Info settings into one message.
 * That message and its flag are cached until UpdateRetomInfoSupportState clears them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Dynamics.Frameworks.Relay.ComponentModel.Composition;
using Microsoft.Win32;
using CalvaZa.Log;
using CalvaZa.NotifyPropertyChanged;
using CalvaZa.Programms;
using CalvaZa.Tools;
using CalvaZa.Tools.Linq;
using RetDriver;
using RetDriver.Driver;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Enums;
using RetDriver.Info.Find;
using RetDriver.Info.Mms;
using RetDriver.Info.ViewModel;
using RetDriver.Resources;
using DranoVan.RetomConfig;
using DranoVan.RetomConfig.Resources;
using DranoVan.RetomConfig.View;
using DranoVan.Threading.Communication.Client;
using DranoVan.Themes;
using DranoVan.Windows.Base;
using DranoVan.Windows.Controls;
using DranoVan.Windows.Model;
using RetomInfoSupport = DranoVan.RetomConfig.Resources.RetomConfigLocalization.RetomInfoSupport;

namespace DranoVan.Windows
{
	public abstract partial class MainWindowViewModel : ViewModelBase
    {
        #region Устанавливаемые объекты

        private bool _is_in_test = false;
        private bool _is_in_stop_process = false;

        private bool _isNeedOpenHWSettingsDialog = true;

        private bool _canFileNew = true;

        private bool _canFileSave = true;

        private bool _canFileSaveAs = true;

        private bool _canFileOpen = true;

        private bool _isConnected = false;

        private bool _is_starting = false;

        private bool _is_disconnecting = false;

        /// <summary>
        /// Окно конфигуратора
        /// </summary>
        private RetomConfigView _retomConfigDialog = null;

        private IntPtr _oscilloscope_handle = IntPtr.Zero;

        private readonly object _lockObject = new object();
        #endregion
        #region Дополнительны члены
        private bool _canClearCommand = true;
        
        readonly List<ChangeKeyStruct> _analogOutputsAssyncChangeList = new List<ChangeKeyStruct>();

        private bool _is_fault_stopt = false;

        private bool _is_test_complite_resive = false;

        private bool _is_wait_test_complete = false;

        private bool _isWorkerRunning = false;

        /// <summary>
        /// Auto-reset: each Set releases a single waiting thread, and the event then closes again
        /// by itself.
        /// </summary>
        private readonly AutoResetEvent _showDialogWorker_ChangeListCommandEvent = new AutoResetEvent(false);

        /// <summary>
        /// Manual-reset: the finder callback sets it, and it stays set for every later waiter until
        /// something in the class resets it.
        /// </summary>
        private readonly ManualResetEvent _isFindComplite = new ManualResetEvent(false);

        private readonly object _lockWaiteEvent = new object();

        private readonly object _lockDialogEvent = new object();

        private AutoResetEvent _DownloadStopedEvent = new AutoResetEvent(false);

        private object _lockDownloadDataStopedEvent = new object();

        /// <summary>
        /// Filled in the field initializer, so _retomInfo is already set when the constructor body
        /// calls MainWindowViewModel_RetomInfo and when LoadFinderPlugins enumerates WorkingRetoms.
        /// </summary>
        protected RetDriver.Info.Info _retomInfo = Info.GetInfo();

        private WaitingPopup _waitingPopupWindow = null;

        private readonly Dictionary<WaitingPopup.RetomCommandsListType, int> _waitingPopupCommandsDictionary = new Dictionary<WaitingPopup.RetomCommandsListType, int>();
        #endregion
        /// <summary>
        /// Runs once per closed type, before the first instance is created or any static member is
        /// used, so the static routed commands are attached exactly once.
        /// </summary>
        static MainWindowViewModel()
        {
            AttachStaticRoutedCommands();
        }

        private bool _EnableLoadFindPlugins = true;

        private bool _InteractiveMode = true;

        private string _fileNamePath = null;

        private bool _isServerBusy = false;

        private bool _isCanStart = true;

        private bool _isCanStop = true;

        private bool _isCanConnect = true;

        private bool _canPause, _canPower, _canReportCommand, _canTestObjectCommand;

        private readonly MainWindowModel _mainWindowModel = null;

        private MainThreadStatus _threadStatus = MainThreadStatus.Stoped;

        private IMainWindowVMClientServer _pool = null;

        private bool _isHardwareSettingsChange = false;

        private TemplateList _templateList = null;

        private readonly TestProgressBar _testProgressBar = null;

        private System.Windows.Forms.Screen _currentScreen = null;

        /// <summary>
        /// The parameterless form turns on both finder plugin loading and interactive mode.
        /// </summary>
        public MainWindowViewModel() : this(true, true) { }

        public MainWindowViewModel(bool loadFindPlugins, bool interactiveMode)
        {
            _EnableLoadFindPlugins = loadFindPlugins;
            _InteractiveMode = interactiveMode;
            _testProgressBar = new TestProgressBar();

            // The model is keyed by the name of the assembly that declares the runtime type. A
            // subclass in another assembly therefore gets its own model name.
            var assembly = Assembly.GetAssembly(GetType());
            _mainWindowModel = new MainWindowModel(assembly.GetName().Name);

            // Sets the starting command state: connect and start are allowed, while stop and power
            // are not.
            _isCanConnect = true;
            CanStart = true;
            CanStop = false;
            CanPower = false;

            MainWindowViewModel_RetomInfo();

            // Without a client, no busy state is applied and no events are subscribed, so
            // _isServerBusy keeps its false default.
            var client = MessageClient.GetClient();
            if (client != null)
            {
                // The client's current state is applied before subscribing. A busy server is
                // therefore reflected at once, without waiting for the next event.
                if (client.IsServerBusy)
                {
                    OnServerBusy(client.ProgrammUID);
                }
                else
                {
                    OnServerFree(client.ProgrammUID);
                }

                client.ServerBusyEvent += Client_ServerBusyEvent;
                client.ServerFreeEvent += Client_ServerFreeEvent;
            }
        }


        /// <summary>
        /// Does its work only while loading is enabled, no plugin array exists yet and the code is
        /// not running in the designer. Once PrivateFinderPlugins is set, later calls return
        /// without doing anything. If creation threw, the array stays null, so the next call tries
        /// again.
        /// </summary>
        private void LoadFinderPlugins()
        {
            if (_EnableLoadFindPlugins && PrivateFinderPlugins == null && !CalvaZa.Tools.DesignMode.IsInDesignMode)
            {
                try
                {
                    // Scans the folder that holds the executing assembly for exported types,
                    // passing the single executable name as the second argument.
                    var exported = CompositionHelper.GetExportedTypes(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), new string[] { "RetFinderService.exe" });
                    // Takes the first exported type whose contract is IRetomFinderClient. If none
                    // matches, finderType is null and Activator.CreateInstance throws
                    // ArgumentNullException, which the catch below logs before returning.
                    var finderType = exported.Where(x => x.Value.ContractType == typeof(IRetomFinderClient)).Select(type => type.Key).FirstOrDefault();
                    PrivateFinderPlugins = new[] { (IRetomFinderClient)Activator.CreateInstance(finderType) };
                }
                catch (Exception e)
                {
                    Logging.LogWriteException<MainWindowViewModel>(e);
                    return;
                }

                if (PrivateFinderPlugins != null)
                {
                    // FinderPlugins is static, so a copy made by one instance replaces the list
                    // that every other instance sees.
                    FinderPlugins = new List<IRetomFinderClient>(PrivateFinderPlugins);

                    foreach (var plugin in FinderPlugins)
                    {
                        try
                        {
                            // A plugin whose service check returns false or throws gets no
                            // callback and no access checks. It still stays in FinderPlugins and
                            // is disposed at shutdown.
                            if (!plugin.CheckService())
                            {
                                continue;
                            }
                        }
                        catch (InvalidOperationException ioe)
                        {
                            Logging.LogWriteException<MainWindowViewModel>(ioe);
                            continue;
                        }
                        catch (Exception e)
                        {
                            Logging.LogWriteException<MainWindowViewModel>(e);
                            continue;
                        }

                        // Runs once per checked retom. The callback finds working retoms with the
                        // same GUID and copies the reported Communication into the first of them.
                        // It sets _isFindComplite even when no retom matched.
                        plugin.OnCheckAccessRetomResultCommandResive = retom =>
                        {
                            // Returns before signalling, so a missing Info or retom list leaves
                            // _isFindComplite unset.
                            if (_retomInfo == null || _retomInfo.WorkingRetoms == null) return;

                            var list = _retomInfo.WorkingRetoms.Where(x => x.GUID == retom.GUID).ToList();

                            if (list.Any())
                            {
                                list.First().Communication.CopyFrom(retom.Communication);
                            }

                            _isFindComplite.Set();
                        };

                        // One access check is started per working retom on each plugin that passed
                        // CheckService. Results arrive through the callback assigned above.
                        foreach (var retom in _retomInfo.WorkingRetoms)
                        {
                            plugin.StartCheckAccessRetom(retom);
                        }
                    }
                }

                // Registered each time this branch completes, which can only happen once per
                // instance, because later calls find PrivateFinderPlugins already set. It disposes
                // every entry in the static FinderPlugins as the dispatcher shuts down.
                Application.Current.Dispatcher.ShutdownStarted += (sender, e) =>
                {
                    foreach (var plugin in FinderPlugins)
                    {
                        plugin.Dispose();
                    }
                };
            }
        }

        private IRetomFinderClient[] PrivateFinderPlugins { get; set; }


        internal static IEnumerable<IRetomFinderClient> FinderPlugins { get; set; }

        /// <summary>
        /// Undoes the Info wiring by clearing DispatcherFunction and detaching every handler listed
        /// here. Each collection is checked for null first, so a partly built Info can be released
        /// too. Any waiting popup is then closed. The disposing flag is not consulted.
        /// </summary>
        private void MainWindowViewModel_RetomInfo_Dispose(bool disposing)
        {
            if (_retomInfo != null)
            {
                _retomInfo.DispatcherFunction = null;

                _retomInfo.RetomEvent -= OnRetomEvent;
                _retomInfo.InfoChangeEvent -= RetomInfo_InfoChangeEvent;
                _retomInfo.StartEvent -= RetomInfo_StartEvent;
                _retomInfo.StopEvent -= RetomInfo_StopEvent;
                _retomInfo.RetomFaults -= RetomDriver_OnFaultEvent;
                _retomInfo.MmsFaults -= RetomInfo_MmsFaults;
                _retomInfo.MmsStateChanged -= RetomInfo_MmsStateChanged;
                _retomInfo.SyncStateChanged -= RetomInfo_SyncStateChanged;

                if (_retomInfo.WorkingRetoms != null)
                {
                    // The ADC handler is removed from each retom before the collection handler is
                    // detached.
                    _retomInfo.WorkingRetoms.ForEach(retom => retom.RetomADCEvent -= Retom_RetomADCEvent);
                    _retomInfo.WorkingRetoms.CollectionChanged -= OnWorkingRetomCollectionChanged;
                }

                if (_retomInfo.VirtualAnalogInputChanels != null) _retomInfo.VirtualAnalogInputChanels.CollectionChanged -= OnAnalogInputsCollectionChanged;
                if (_retomInfo.VirtualAnalogOutputChanels != null) _retomInfo.VirtualAnalogOutputChanels.CollectionChanged -= OnAnalogOutputsCollectionChanged;
                if (_retomInfo.VirtualDigitalInputs != null) _retomInfo.VirtualDigitalInputs.CollectionChanged -= OnDigitalInputsCollectionChanged;
                if (_retomInfo.VirtualDigitalOutputs != null) _retomInfo.VirtualDigitalOutputs.CollectionChanged -= OnDigitalOutputsCollectionChanged;

                _retomInfo.ProgressChanged -= RetomInfo_ProgressChanged;
                _retomInfo.InfoChangeCompliteLoadEvent -= RetomInfo_InfoChangeCompliteLoadEvent;
            }

            if (_waitingPopupWindow != null)
            {
                _waitingPopupWindow.Close(true);
            }
        }

        #region ErrorInfo Support

        /// <summary>
        /// Looks up the running program's ID and type, then defers to the overload that takes them
        /// explicitly. The other parameterless checks below follow the same pattern.
        /// </summary>
        internal static bool IsProgramSyncModeEnabled(RetomSyncRunningModeEnum mode)
        {
            int programmUID;
            ApplicationPluginConstants.ProgrammType programmType;
            ProgrammUID.GetProgrammGUID(out programmUID, out programmType);
            return IsProgramSyncModeEnabled(mode, programmUID, (int)programmType);
        }

        /// <summary>
        /// programmUID is not consulted here; the program type alone decides.
        /// </summary>
        internal static bool IsProgramSyncModeEnabled(RetomSyncRunningModeEnum mode, int programmUID, int programmType)
        {
            // For programs of that type the operate sync mode is rejected; every other mode and
            // every other program is allowed.
            if (programmType == (int)ApplicationPluginConstants.ProgrammType.OBSSTM32)
            {
                return mode != RetomSyncRunningModeEnum.OperateMode;
            }
            return true;
        }

        internal static bool IsAnalogCurrentOutputsGroupingEnabled(DefaultVirtualOutputConfigEnum group)
        {
            int programmUID;
            ApplicationPluginConstants.ProgrammType programmType;
            ProgrammUID.GetProgrammGUID(out programmUID, out programmType);
            return IsAnalogCurrentOutputsGroupingEnabled(group, programmUID, (int)programmType);
        }

        internal static bool IsAnalogCurrentOutputsGroupingEnabled(DefaultVirtualOutputConfigEnum group, int programmUID, int programmType)
        {
            // For a RETOM program type, or any program in the test-object family, the three SIX_I
            // groupings are rejected. CUSTOM and every other grouping pass.
            if (programmType == (int)ApplicationPluginConstants.ProgrammType.RETOM || ProgrammUID.IsProgrammFromTestObjectFamily(programmUID))
            {
                return group != DefaultVirtualOutputConfigEnum.SIX_I_MAIN &&
                       group != DefaultVirtualOutputConfigEnum.SIX_I_RESERVE &&
                       group != DefaultVirtualOutputConfigEnum.SIX_I;
            }
            return true;
        }

        internal static bool IsAnalogVoltageOutputsGroupingEnabled(DefaultVirtualOutputConfigEnum group)
        {
            int programmUID;
            ApplicationPluginConstants.ProgrammType programmType;
            ProgrammUID.GetProgrammGUID(out programmUID, out programmType);
            return IsAnalogVoltageOutputsGroupingEnabled(group, programmUID, (int)programmType);
        }

        internal static bool IsAnalogVoltageOutputsGroupingEnabled(DefaultVirtualOutputConfigEnum group, int programmUID, int programmType)
        {
            // Only the RETOM program type restricts voltage grouping, and it rejects CUSTOM alone.
            if (programmType == (int)ApplicationPluginConstants.ProgrammType.RETOM)
            {
                return group != DefaultVirtualOutputConfigEnum.CUSTOM;
            }
            return true;
        }

        private static Dictionary<Retom, string[]> GetRetomInfoSupportErrors(Info info, bool isAdvancedMode)
        {
            int programmUID;
            ApplicationPluginConstants.ProgrammType programmType;
            ProgrammUID.GetProgrammGUID(out programmUID, out programmType);
            return GetRetomInfoSupportErrors(info, isAdvancedMode, programmUID, (int)programmType);
        }

        /// <summary>
        /// Builds a map from each retom that has problems to its error lines. Retoms with native
        /// custom channel support are skipped, and retoms without problems are left out, so an
        /// empty map means no per-retom errors.
        /// </summary>
        private static Dictionary<Retom, string[]> GetRetomInfoSupportErrors(Info info, bool isAdvancedMode, int programmUID, int programmType)
        {
            Dictionary<Retom, string[]> result = new Dictionary<Retom, string[]>();
            List<string> errors = null;
            foreach (var retom in info.WorkingRetoms)
            {
                if (!retom.HasNativeCustomAnalogChannelsSupport)
                {
                    // Each output kind adds at most one line. An unsupported grouping takes
                    // precedence over the custom-needs-advanced-mode case. Example under the RETOM
                    // type: current SIX_I gives the current-grouping error, voltage CUSTOM gives
                    // the voltage-grouping error rather than the custom one, so two lines are
                    // added.
                    if (!IsAnalogCurrentOutputsGroupingEnabled(retom.CurrentOutputsGrouping, programmUID, programmType))
                    {
                        if (errors == null) errors = new List<string>();
                        errors.Add("- " + RetomInfoSupport.NotSupportedCurrentOutputsGrouping.GetValue());
                    }
                    else if (retom.CurrentOutputsGrouping == DefaultVirtualOutputConfigEnum.CUSTOM && !isAdvancedMode)
                    {
                        if (errors == null) errors = new List<string>();
                        errors.Add("- " + RetomInfoSupport.NotSupportedCustomCurrentOutputsGrouping.GetValue());
                    }

                    if (!IsAnalogVoltageOutputsGroupingEnabled(retom.VoltageOutputsGrouping, programmUID, programmType))
                    {
                        if (errors == null) errors = new List<string>();
                        errors.Add("- " + RetomInfoSupport.NotSupportedVoltageOutputsGrouping.GetValue());
                    }
                    else if (retom.VoltageOutputsGrouping == DefaultVirtualOutputConfigEnum.CUSTOM && !isAdvancedMode)
                    {
                        if (errors == null) errors = new List<string>();
                        errors.Add("- " + RetomInfoSupport.NotSupportedCustomVoltageOutputsGrouping.GetValue());
                    }

                    if (errors != null)
                    {
                        result.Add(retom, errors.ToArray());
                    }
                    // Reset so the next retom starts without the previous retom's lines.
                    errors = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns at most one message. The program's own rejection of the sync mode is checked
        /// first and returned alone; only when it passes is Info's hardware support flag consulted.
        /// An empty array means no common error.
        /// </summary>
        private static string[] GetCommonInfoSupportErrors(Info info, bool isAdvancedMode)
        {
            int programmUID;
            ApplicationPluginConstants.ProgrammType programmType;
            ProgrammUID.GetProgrammGUID(out programmUID, out programmType);
            if (!IsProgramSyncModeEnabled(info.RetomSyncRunningMode, programmUID, (int)programmType))
            {
                return new[] { RetomInfoSupport.NotProgramSupportedSyncRunningMode.GetValue() };
            }
            return info.IsRetomSyncRunningModeSupported ? new string[0] : new[] { RetomInfoSupport.NotSupportedSyncRunningMode.GetValue() };
        }

        /// <summary>
        /// Layout: the NotSupported header, a blank line, then the common errors separated by blank
        /// lines. A blank line is placed between the two sections only when both are non-empty.
        /// Each retom block is its description followed by one error per line, and blocks are
        /// separated by blank lines.
        /// </summary>
        private static string GetSupportErrorMessageText(string[] commonInfoSupportErrors, Dictionary<Retom, string[]> retomInfoSupportErrors)
        {
            return
                RetomInfoSupport.NotSupported.GetValue() + "\n\n" +
                string.Join("\n\n", commonInfoSupportErrors) +
                (commonInfoSupportErrors.Any() && retomInfoSupportErrors.Any() ? "\n\n" : string.Empty) +
                string.Join("\n\n", retomInfoSupportErrors.Select(x => GetRetomDescription(x.Key) + "\n" + string.Join("\n", x.Value.Select(y => y))));
        }

        /// <summary>
        /// Example: a retom with serial number 1234 yields "[name] [№1234]". With a serial number
        /// of zero or less, only "[name]" is returned. The name comes from the language resource
        /// for the retom's type.
        /// </summary>
        private static string GetRetomDescription(Retom retom)
        {
            return "[" + LanguageResource.GetNameByType(LanguageResource.GetResource(), retom.Type) + "]" + (retom.RetomSN > 0 ? " [№" + retom.RetomSN + "]" : string.Empty);
        }

        /// <summary>
        /// Both checks run on every call. errorMessage is null exactly when the method returns
        /// false.
        /// </summary>
        protected static bool HasRetomInfoSupportErrors(Info info, bool isAdvancedMode, out string errorMessage)
        {
            var retomInfoSupportErrors = GetRetomInfoSupportErrors(info, isAdvancedMode);
            var commonInfoSupportErrors = GetCommonInfoSupportErrors(info, isAdvancedMode);
            if (retomInfoSupportErrors.Any() || commonInfoSupportErrors.Any())
            {
                errorMessage = GetSupportErrorMessageText(commonInfoSupportErrors, retomInfoSupportErrors);
                return true;
            }
            errorMessage = null;
            return false;
        }

        /// <summary>
        /// Clearing both caches makes the next read of either property run the checks again. The
        /// property notifications let bindings perform that read.
        /// </summary>
        private void UpdateRetomInfoSupportState()
        {
            _HasInfoSupportErrors = null;
            _InfoSupportMessage = null;
            RaisePropertyChanged("HasInfoSupportErrors");
            RaisePropertyChanged("InfoSupportMessage");
        }

        public string InfoSupportMessage
        {
            get
            {
                // When there are no errors the message stays null, so each read of this property
                // repeats the checks.
                if (_InfoSupportMessage == null)
                {
                    _HasInfoSupportErrors = HasRetomInfoSupportErrors(_retomInfo, IsAdvancedMode, out _InfoSupportMessage);
                }
                return _InfoSupportMessage;
            }
        }

        /// <summary>
        /// Starts as true rather than null. Until UpdateRetomInfoSupportState clears it, or
        /// InfoSupportMessage is read first, the getter returns true without running the checks.
        /// </summary>
        private bool? _HasInfoSupportErrors = true;
        public bool HasInfoSupportErrors
        {
            get
            {
                if (_HasInfoSupportErrors == null)
                {
                    _HasInfoSupportErrors = HasRetomInfoSupportErrors(_retomInfo, IsAdvancedMode, out _InfoSupportMessage);
                }
                return (bool)_HasInfoSupportErrors;
            }
        }
        #endregion

        /// <summary>
        /// Multiplies the stored position and size by the scale factors, and the int casts
        /// truncate. Example: left 100.9 at width scale 1.25 gives 126.125, which becomes 126.
        /// </summary>
        private System.Drawing.Rectangle GetScaledWindowBounds(Size scale)
        {
            return new System.Drawing.Rectangle(
                (int)(_mainWindowModel.WindowLeft * scale.Width),
                (int)(_mainWindowModel.WindowTop * scale.Height),
                (int)(_mainWindowModel.WindowWidth * scale.Width),
                (int)(_mainWindowModel.WindowHeight * scale.Height));
        }

        public double WindowWidth
        {
            get { return _mainWindowModel.WindowWidth; }
            set
            {
                // Change notification is raised only when the value actually differs from the
                // stored one.
                if (WindowWidth != value)
                {
                    _mainWindowModel.WindowWidth = value;
                    RaisePropertyChanged("WindowWidth");
                }
            }
        }

        public double WindowHeight
        {
            get { return _mainWindowModel.WindowHeight; }
            set
            {
                if (WindowHeight != value)
                {
                    _mainWindowModel.WindowHeight = value;
                    RaisePropertyChanged("WindowHeight");
                }
            }
        }

        public double WindowTop
        {
            get
            {
                // The scaled window rectangle is tested against the screens. If ScreenHelper
                // reports it off-screen, the stored top is moved to the working-area top of
                // _currentScreen divided by the height scale. Example: working-area top 150 at
                // scale 1.5 stores 100. The getter can therefore change the model as a side
                // effect.
                var scale = ScreenHelper.GetScaleFactorNative();
                var bounds = GetScaledWindowBounds(scale);
                if (!ScreenHelper.IsWindowOnScreen(bounds))
                {
                    _mainWindowModel.WindowTop = _currentScreen.WorkingArea.Top / scale.Height;
                }
                return _mainWindowModel.WindowTop;
            }
            set
            {
                // The comparison goes through the getter, so an off-screen position may be snapped
                // before it is compared with the new value.
                if (WindowTop != value)
                {
                    _mainWindowModel.WindowTop = value;
                    RaisePropertyChanged("WindowTop");
                }
            }
        }

        public double WindowLeft
        {
            get
            {
                // Same snapping as WindowTop, applied horizontally with the width scale factor.
                var scale = ScreenHelper.GetScaleFactorNative();
                var bounds = GetScaledWindowBounds(scale);
                if (!ScreenHelper.IsWindowOnScreen(bounds))
                {
                    _mainWindowModel.WindowLeft = _currentScreen.WorkingArea.Left / scale.Width;
                }
                return _mainWindowModel.WindowLeft;
            }
            set
            {
                if (WindowLeft != value)
                {
                    _mainWindowModel.WindowLeft = value;
                    RaisePropertyChanged("WindowLeft");
                }
            }
        }

        public WindowState WindowState
        {
            get { return _mainWindowModel.WindowState; }
            set
            {
                if (WindowState != value)
                {
                    _mainWindowModel.WindowState = value;
                    RaisePropertyChanged("WindowState");
                }
            }
        }

        [NoMagic]
        public virtual bool IsRetomRunning
        {
            get { return _threadStatus == MainThreadStatus.Runing || _threadStatus == MainThreadStatus.Paused; }
            protected set
            {
                // The change is raised when the running state changes, and also when the caller
                // has already put _threadStatus in the requested state (StartProcess and Stop do).
                bool isRaise = IsRetomRunning != value || ThreadStatus == (value ? MainThreadStatus.Runing : MainThreadStatus.Stoped);

                // Any false value becomes Stoped, including from Paused. Example: when Paused and
                // set to true, IsRetomRunning is already true and the status is not Runing, so no
                // notification is raised, even though the status moves to Runing.
                if (value) ThreadStatus = MainThreadStatus.Runing;
                else ThreadStatus = MainThreadStatus.Stoped;

                if (isRaise)
                {
                    this.RaisePropertyChanged(() => IsRetomRunning);
                }
            }
        }

        [NoMagic]
        public MainThreadStatus ThreadStatus
        {
            get { return _threadStatus; }
            // Each status sets a fixed combination of CanStart, CanStop and CanPause. Paused
            // allows start and stop but not pause. The three commands are then asked to re-query
            // through Invoke; each command is skipped if it has not been created yet.
            private set
            {
                _threadStatus = value;
                switch (_threadStatus)
                {
                    case MainThreadStatus.Stoped:
                        CanStart = true;
                        CanStop = false;
                        CanPause = false;
                        break;
                    case MainThreadStatus.Runing:
                        CanStart = false;
                        CanStop = true;
                        CanPause = true;
                        break;
                    case MainThreadStatus.Paused:
                        CanStart = true;
                        CanStop = true;
                        CanPause = false;
                        break;
                }

                Invoke(() =>
                {
                    if (_startCommand != null) _startCommand.RaiseCanExecuteChanged();
                    if (_stopCommand != null) _stopCommand.RaiseCanExecuteChanged();
                    if (_pauseCommand != null) _pauseCommand.RaiseCanExecuteChanged();
                });
            }
        }

        /// <summary>
        /// This and the next three properties only read through to the window model and never raise
        /// notifications here.
        /// </summary>
        public virtual bool IsAdvancedMode
        {
            get { return _mainWindowModel.IsAdvancedMode; }
        }

        public string Language
        {
            get { return _mainWindowModel.Language; }
        }

        public virtual string Template
        {
            get { return _mainWindowModel.Template; }
        }

        public string AppSystemSettingsPath
        {
            get { return _mainWindowModel.AppSystemSettingsPath; }
        }

        public virtual string FileName
        {
            get { return _fileNamePath; }
            protected set
            {
                if (_fileNamePath != value)
                {
                    _fileNamePath = value;
                    // Save As is allowed only while a non-empty file name is set. The command is
                    // re-queried whenever the name changes.
                    _canFileSaveAs = !string.IsNullOrEmpty(_fileNamePath);
                    if (_fileSaveAsCommand != null) _fileSaveAsCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged("FileName");
                }
            }
        }

        private void Client_ServerBusyEvent(object sender, MessageClientProgrammEventArg e)
        {
            OnServerBusy(e.ProgrammUID);
        }

        /// <summary>
        /// Both busy and free handlers flip _isServerBusy, re-raise the notifications for the
        /// start, stop and connect properties, and re-query the start and connect commands that
        /// exist.
        /// </summary>
        protected virtual void OnServerBusy(int programmUID)
        {
            _isServerBusy = true;
            this.RaisePropertyChanged(() => CanStart);
            this.RaisePropertyChanged(() => CanStop);
            this.RaisePropertyChanged(() => CanConnect);
            if (_startCommand != null) _startCommand.RaiseCanExecuteChanged();
            if (_connectCommand != null) _connectCommand.RaiseCanExecuteChanged();
        }

        private void Client_ServerFreeEvent(object sender, MessageClientProgrammEventArg e)
        {
            OnServerFree(e.ProgrammUID);
        }

        protected virtual void OnServerFree(int programmUID)
        {
            _isServerBusy = false;
            this.RaisePropertyChanged(() => CanStart);
            this.RaisePropertyChanged(() => CanStop);
            this.RaisePropertyChanged(() => CanConnect);
            if (_startCommand != null) _startCommand.RaiseCanExecuteChanged();
            if (_connectCommand != null) _connectCommand.RaiseCanExecuteChanged();
        }

        public double ScaleTransform
        {
            // Reads are clamped to the range 0.5 to 2. Example: a stored 3.0 reads as 2.0.
            get { return Math.Min(Math.Max(0.5, _mainWindowModel.ScaleTransform), 2d); }
            protected set
            {
                if (ScaleTransform != value)
                {
                    // An out-of-range value is not stored, but the notification is still raised.
                    // Example: setting 2.5 while the stored value is 2.0 leaves it at 2.0 and
                    // raises the event.
                    if (value >= 0.5 && value <= 2d) _mainWindowModel.ScaleTransform = value;
                    RaisePropertyChanged("ScaleTransform");
                }
            }
        }

        public IList<TemplateListNode> TemplateList
        {
            get
            {
                // Built once, on first read. The node whose FullPath equals the current Template
                // is marked selected, and all other nodes are cleared.
                if (_templateList == null)
                {
                    _templateList = Themes.TemplateList.GetDefaultTemplateList();
                    foreach (var node in _templateList)
                    {
                        node.IsSelected = node.FullPath == Template;
                    }
                    // A null source subscribes to the static TemplateChangedEvent through a weak
                    // reference, so the handler does not keep this view model alive. Because it is
                    // added only while the list is first built, it is attached once per instance.
                    WeakEventManager<LocalizationClassBase, EventArgs>.AddHandler(null, "TemplateChangedEvent", LocalizationClassBase_TemplateChangedEvent);
                }
                return _templateList;
            }
        }

        /// <summary>
        /// Read-only here; the class's own code changes _isHardwareSettingsChange.
        /// </summary>
        public bool IsHardwareSettingsChange
        {
            get { return _isHardwareSettingsChange; }
        }
    }
}
