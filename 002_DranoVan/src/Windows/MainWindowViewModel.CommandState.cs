/*
 * Supplies the enable state of the main window's commands, the bodies of several command actions,
 * and the static routed-command handlers that AttachStaticRoutedCommands registers for every
 * FrameworkElement. Each static handler finds the MainWindow holding the event's source and
 * forwards to its MainViewModel, so routed commands reach the view model without bindings on each
 * window. A BackgroundWorker keeps a waiting popup in step with a dictionary of pending device
 * commands counted per Retom and command. AddWaitPopUpStatus increments a count and starts or
 * wakes the worker. RemoveWaitPopUpStatus decrements a count and wakes the worker when it reaches
 * zero. Retom info and driver events are forwarded to overridable On... methods, and faults are
 * run through _uiFactory.
 */
using Microsoft.Win32;
using CalvaZa;
using CalvaZa.Log;
using CalvaZa.NotifyPropertyChanged;
using CalvaZa.Programms;
using CalvaZa.Threading.PipePool;
using RetDriver.Driver;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Mms;
using RetDriver.Server;
using DranoVan.Threading.Communication.Base;
using DranoVan.Threading.Communication.Client;
using DranoVan.Themes;
using DranoVan.Windows.Base;
using DranoVan.Windows.Controls;
using DranoVan.Windows.Model;
using DranoVan.Windows.Resources;
using DranoVan.Windows.ViewConfig;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

using static RetDriver.Info.Retom;
using static DranoVan.Windows.Controls.WaitingPopup;

namespace DranoVan.Windows
{
    public abstract partial class MainWindowViewModel : ViewModelBase
    {
        #region Tags
        /// <summary>
        /// The file-menu flags only read and write their backing fields and raise no
        /// PropertyChanged, so a bound view is not told when these setters change them.
        /// </summary>
        protected virtual bool CanFileNew
        {
            get { return _canFileNew; }
            set { _canFileNew = value; }
        }
        protected virtual bool CanFileSave
        {
            get { return _canFileSave; }
            set { _canFileSave = value; }
        }
        protected virtual bool CanFileSaveAs
        {
            get { return _canFileSaveAs; }
            set { _canFileSaveAs = value; }
        }
        protected virtual bool CanFileOpen
        {
            get { return _canFileOpen; }
            set { _canFileOpen = value; }
        }
        protected virtual bool CanExit
        {
            get { return true; }
        }
        public virtual bool CanConnect
        {
            get
            {
                // Connect is allowed only when all four conditions hold: the stored flag is set,
                // the server is not busy, no start is in progress and IsConnected is true.
                return _isCanConnect && !_isServerBusy && !_is_starting && IsConnected;
            }
        }
        [NoMagic]
        public virtual bool CanStart
        {
            get
            {
                // The stored flag is combined with the live busy, starting and disconnecting
                // states. The getter can therefore be false while _isCanStart stays true, and the
                // setter only stores the flag.
                return _isCanStart && !_isServerBusy && !_is_starting && !_is_disconnecting;
            }
            protected set
            {
                _isCanStart = value;
                // PropertyChanged is raised on every set, even an unchanged one, so bindings
                // re-read the combined getter each time the flag is written.
                RaisePropertyChanged(() => this.CanStart);
            }
        }
        public virtual bool CanPause
        {
            get { return _canPause; }
            protected set
            {
                // The equality check raises PropertyChanged only on a real change.
                if (_canPause != value)
                {
                    _canPause = value;
                    RaisePropertyChanged("CanPause");
                }
            }
        }
        [NoMagic]
        public virtual bool CanStop
        {
            get
            {
                // Stop does not look at the starting and disconnecting states that block Start, so
                // only a busy server or a cleared flag disables it.
                return _isCanStop && !_isServerBusy;
            }
            protected set
            {
                _isCanStop = value;
                RaisePropertyChanged(() => this.CanStop);
            }
        }
        public virtual bool CanPower
        {
            get { return _canPower; }
            protected set
            {
                if (_canPower != value)
                {
                    _canPower = value;
                    RaisePropertyChanged("CanPower");
                }
            }
        }
        protected virtual bool CanHardwareSettings
        {
            // Hardware settings follow the full Start condition, so they are unavailable while the
            // server is busy, starting or disconnecting.
            get { return CanStart; }
        }
        protected virtual bool CanAboutBox
        {
            get { return true; }
        }
        protected virtual bool CanHelpCommand
        {
            get { return true; }
        }
        protected virtual bool CanSetLanguage(object parameter)
        {
            return true;
        }
        protected virtual bool CanResetControls
        {
            get { return true; }
        }
        protected virtual bool CanAddGrid
        {
            get { return true; }
        }
        protected virtual bool CanZoomUpControl
        {
            get { return true; }
        }
        protected virtual bool CanZoomDownControl
        {
            get { return true; }
        }
        protected virtual bool CanTemplateCommand(object parameter)
        {
            return true;
        }
        [NoMagic]
        public virtual bool CanClearCommand
        {
            get
            {
                // A running Retom overrides the stored flag, so Clear stays disabled for the whole
                // run whatever _canClearCommand holds.
                if (IsRetomRunning)
                    return false;
                return _canClearCommand;
            }
            set
            {
                // Writing the current value returns early, so no redundant notification is raised.
                if (_canClearCommand == value)
                    return;

                _canClearCommand = value;
                RaisePropertyChanged(() => this.CanClearCommand);
            }
        }
        public virtual bool CanReportCommand
        {
            get { return _canReportCommand; }
            set
            {
                if (_canReportCommand != value)
                {
                    _canReportCommand = value;
                    RaisePropertyChanged("CanReportCommand");
                }
            }
        }
        public virtual bool CanTestObjectCommand
        {
            get { return _canTestObjectCommand; }
            set
            {
                if (_canTestObjectCommand != value)
                {
                    _canTestObjectCommand = value;
                    RaisePropertyChanged("CanTestObjectCommand");
                }
            }
        }
        #endregion

        #region Command Methods
        public virtual void ZoomDownControl(object parameter)
        {
            // Only a ScaleTransform can be scaled. Null or any other transform leaves the layout
            // as it is.
            ScaleTransform s = parameter as ScaleTransform;
            if (s == null)
                return;

            if (s.ScaleX < 0.75 || s.ScaleY < 0.75)
                return;

            // Each step shrinks both axes by 5%, rounded to two places, with 0.75 as the floor.
            // From 0.80, 0.80*0.95 = 0.76 is applied. From 0.78 the result 0.741 rounds to 0.74,
            // so the step is refused and 0.78 stays; the value is not clamped to 0.75.
            double s1 = Math.Round(s.ScaleX * .95, 2);
            double s2 = Math.Round(s.ScaleY * .95, 2);
            if (s1 < 0.75 || s2 < 0.75)
                return;

            s.ScaleX = s1;
            s.ScaleY = s2;
            // The view model's ScaleTransform value mirrors the X scale only.
            ScaleTransform = s.ScaleX;
        }
        public virtual void DoTemplateCommand(object parameter)
        {
            // The direct cast throws for a parameter of another type; only a null parameter
            // returns quietly.
            TemplateListNode param = (TemplateListNode)parameter;
            if (param == null)
                return;
            // The model takes the template path first. The window's localization is then set on
            // the UI thread through Invoke, and only when the parent is a MainWindow.
            _mainWindowModel.Template = param.FullPath;
            if (Parent != null && Parent is MainWindow)
                Invoke(() =>
                {
                    ((MainWindow)Parent).Localization.SetTemplate(param.FullPath, true);
                });
        }
        /// <summary>
        /// Clear, Report and TestObject have empty bodies here, and derived view models can
        /// override them.
        /// </summary>
        public virtual void Clear()
        { }
        public virtual void Report()
        { }
        public virtual void TestObject()
        { }
        #region Table Headers

        /// <summary>
        /// Each table-header command flips one display property between true and false.
        /// </summary>
        private void DoTableHeadersCommand()
        {
            IsShowTableHeaders = !IsShowTableHeaders;
        }
        private void DoGroupingItemsCommand()
        {
            IsGroupingItems = !IsGroupingItems;
        }
        private void DoSmallHeadersCommand()
        {
            IsSmallHeaders = !IsSmallHeaders;
        }
        #endregion
        protected virtual void DoShowViewConfigCommand()
        {
            ViewConfigDialog viewConfigDialog = new ViewConfigDialog();
            // ShowDialog blocks until the view configuration dialog is closed.
            viewConfigDialog.ShowDialog();
        }


        public virtual void Exit()
        {
            // Closing goes through the parent window, so that window's own closing handling runs.
            // Without a Window parent, Exit does nothing.
            if (Parent != null && Parent is Window)
                ((Window)Parent).Close();
        }
        #endregion

        #region Static CanExecute Handlers
        private static void SingleHardwareSettingsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The handler acts only when the source lies in a MainWindow that has a view model. A
            // tab value opens the full hardware settings on that tab and passes whether a Retom is
            // running. A SinglHardwareSettingsParam opens the single settings instead.
            if (e.OriginalSource is DependencyObject)
            {
                MainWindow w = Window.GetWindow(e.OriginalSource as DependencyObject) as MainWindow;
                if (w != null && w.MainViewModel != null)
                {
                    MainWindowViewModel viewModel = w.MainViewModel;
                    RetomConfig.View.RetomConfigTabContent param = RetomConfig.View.RetomConfigTabContent.RetomFinder;
                    if (e.Parameter is RetomConfig.View.RetomConfigTabContent)
                    {
                        param = (RetomConfig.View.RetomConfigTabContent)e.Parameter;
                        viewModel.HardwareSettings(viewModel.IsRetomRunning, param, true, false);
                    }
                    else if (e.Parameter is MainWindowCommands.SinglHardwareSettingsParam)
                    {
                        MainWindowCommands.SinglHardwareSettingsParam param1 = (MainWindowCommands.SinglHardwareSettingsParam)e.Parameter;
                        viewModel.SinglHardwareSettings(param1);
                    }
                }
            }
        }
        /// <summary>
        /// The routed HardwareSettings (Ctrl+H) opens the hardware settings of the window's view
        /// model on the tab given as parameter; CastomSettingsCommand (Ctrl+F1) opens its view
        /// configuration dialog.
        /// </summary>
        private static void HardwareSettingsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Unlike the single variant, this handler checks the view model's own
            // HardwareSettingsCommand.CanExecute before calling, so the routed command keeps the
            // same rule as the bound command.
            MainWindow w = e.OriginalSource is DependencyObject ? Window.GetWindow(e.OriginalSource as DependencyObject) as MainWindow : null;
            if (w != null && w.MainViewModel != null && w.MainViewModel.HardwareSettingsCommand.CanExecute(e.Parameter))
                w.MainViewModel.HardwareSettings(e.Parameter);
        }
        private static void CastomSettingsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindow w = e.OriginalSource is DependencyObject ? Window.GetWindow(e.OriginalSource as DependencyObject) as MainWindow : null;
            if (w != null && w.MainViewModel != null)
                w.MainViewModel.DoShowViewConfigCommand();
        }
        private static void CanSingleHardwareSettingsExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // For any other parameter CanExecute keeps its default false, so the command is
            // enabled only when a tab or a single-settings parameter is supplied.
            if (e.Parameter is RetomConfig.View.RetomConfigTabContent || e.Parameter is MainWindowCommands.SinglHardwareSettingsParam)
                e.CanExecute = true;
        }
        private static void ExecuteOscilloscopeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource is DependencyObject)
            {
                MainWindow w = Window.GetWindow(e.OriginalSource as DependencyObject) as MainWindow;
                if (w != null && w.MainViewModel != null)
                {
                    MainWindowViewModel viewModel = w.MainViewModel;
                    // A nonzero handle means an oscilloscope started from here is still running,
                    // so its window is brought to the front instead of starting a second process.
                    if (viewModel._oscilloscope_handle != IntPtr.Zero)
                    {
                        SwitchToThisWindow(viewModel._oscilloscope_handle, true);
                        return;
                    }
                    // The executable is expected beside the running assembly. The arguments carry
                    // the message client's GUID and the integer types of the working Retoms.
                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    ProcessStartInfo ps = new ProcessStartInfo(Path.Combine(path, "RetOscilloscope.exe"));
                    ps.UseShellExecute = false;
                    ps.CreateNoWindow = true;
                    ps.Arguments = Options.Serialize(MessageClient.GetGUID(), viewModel._retomInfo.WorkingRetoms.Select(retom => (int)retom.Type).ToArray(), null);
                    Process programmProcess = new Process { StartInfo = ps };
                    // Starting the process and waiting for its window run on a pool thread, so the
                    // UI is not blocked while the program loads.
                    ThreadPool.QueueUserWorkItem(param =>
                    {
                        try
                        {
                            programmProcess.Start();
                            programmProcess.WaitForInputIdle();
                            // WaitForInputIdle can return before a main window exists, so the
                            // handle is polled once a second, with Refresh re-reading the process
                            // data each time.
                            while (programmProcess.MainWindowHandle == IntPtr.Zero)
                            {
                                Thread.Sleep(1000);
                                programmProcess.Refresh();
                            }
                            viewModel._oscilloscope_handle = programmProcess.MainWindowHandle;
                            SwitchToThisWindow(viewModel._oscilloscope_handle, true);
                            // The pool thread then blocks until the process exits and clears the
                            // handle, so the next command starts a new instance.
                            programmProcess.WaitForExit();
                            viewModel._oscilloscope_handle = IntPtr.Zero;
                        }
                        catch (Exception exx)
                        {
                            // On any failure the handle is cleared and the error box is posted to
                            // the application dispatcher, because this code runs off the UI
                            // thread.
                            viewModel._oscilloscope_handle = IntPtr.Zero;
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MessageBox.Show(null, LanguageResource.GetResource().MainWindow_ProgramLoadingError,
                                    LanguageResource.GetResource().Error_Title,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            }));
                            Logging.LogWriteException(exx);
                        }
                    });
                }
            }
        }
        private static void CanExecuteOscilloscopeExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Inside the oscilloscope program itself the command is marked handled and disabled.
            // Elsewhere it is enabled only when the executable exists; otherwise CanExecute keeps
            // its default false.
            if (ProgrammUID.GetProgramUid() == ProgrammUID.Osilloscope)
            {
                e.Handled = true;
                e.CanExecute = false;
            }
            else if (File.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                                   "RetOscilloscope.exe")))
                e.CanExecute = true;
        }
        private static void ScalingUpExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource is DependencyObject)
            {
                MainWindow w = Window.GetWindow(e.OriginalSource as DependencyObject) as MainWindow;
                if (w != null && w.MainViewModel != null)
                {
                    MainWindowViewModel mainWindowViewModel = w.MainViewModel;
                    // The view model comes from the window of the original source, but the
                    // transform that is scaled is the LayoutTransform of the content of the
                    // sender's window.
                    if (!(sender is DependencyObject))
                        return;

                    Window window = Window.GetWindow((DependencyObject)sender);
                    if (window == null || window.Content == null)
                        return;
                    FrameworkElement control = window.Content as FrameworkElement;
                    if (control == null)
                        return;
                    mainWindowViewModel.ZoomUpControl(control.LayoutTransform);
                }
            }
        }
        private static void CanScalingUpExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled whenever the sender sits in a window whose content is a
            // FrameworkElement. The transform type is not checked here.
            if (!(sender is DependencyObject))
                return;
            Window window = Window.GetWindow((DependencyObject)sender);
            if (window == null || window.Content == null)
                return;
            FrameworkElement control = window.Content as FrameworkElement;
            if (control == null)
                return;
            e.CanExecute = true;
        }
        private static void ScalingDownExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource is DependencyObject)
            {
                MainWindow w = Window.GetWindow(e.OriginalSource as DependencyObject) as MainWindow;
                if (w != null && w.MainViewModel != null)
                {
                    MainWindowViewModel viewModel = w.MainViewModel;
                    if (!(sender is DependencyObject))
                        return;
                    Window window = Window.GetWindow((DependencyObject)sender);
                    if (window == null || window.Content == null)
                        return;
                    FrameworkElement control = window.Content as FrameworkElement;
                    if (control == null)
                        return;
                    // ZoomDownControl ignores any transform that is not a ScaleTransform, so this
                    // enabled command can still leave the layout unchanged.
                    viewModel.ZoomDownControl(control.LayoutTransform);
                }
            }

        }
        private static void CanScalingDownExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!(sender is DependencyObject))
                return;
            Window window = Window.GetWindow((DependencyObject)sender);
            if (window == null || window.Content == null)
                return;
            FrameworkElement control = window.Content as FrameworkElement;
            if (control == null)
                return;
            e.CanExecute = true;
        }
        private static void ScalingResetExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource is DependencyObject)
            {
                MainWindow w = Window.GetWindow(e.OriginalSource as DependencyObject) as MainWindow;
                if (w != null && w.MainViewModel != null)
                {
                    MainWindowViewModel viewModel = w.MainViewModel;
                    if (!(sender is DependencyObject))
                        return;
                    Window window = Window.GetWindow((DependencyObject)sender);
                    if (window == null || window.Content == null)
                        return;
                    FrameworkElement control = window.Content as FrameworkElement;
                    // Reset requires a ScaleTransform. It sets both axes and the view model's
                    // mirrored value straight to 1, without the stepping and 0.75 floor of
                    // ZoomDownControl.
                    if (control == null || !(control.LayoutTransform is ScaleTransform))
                        return;
                    ((ScaleTransform)control.LayoutTransform).ScaleX = 1;
                    ((ScaleTransform)control.LayoutTransform).ScaleY = 1;
                    viewModel.ScaleTransform = 1;
                }
            }
        }
        private static void CanScalingResetExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!(sender is DependencyObject))
                return;
            Window window = Window.GetWindow((DependencyObject)sender);
            if (window == null || window.Content == null)
                return;
            FrameworkElement control = window.Content as FrameworkElement;
            if (control == null)
                return;
            e.CanExecute = true;
        }
        #endregion

        #region Static Methods
        private static void AttachStaticRoutedCommands()
        {
            // Class bindings on FrameworkElement make these commands work from any element in any
            // window of the process. Each call registers another set of bindings.
            CommandBinding cbSinglHardwareSettings = new CommandBinding(MainWindowCommands.SinglHardwareSettings, SingleHardwareSettingsExecuted, CanSingleHardwareSettingsExecuted);
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), cbSinglHardwareSettings);
            // HardwareSettings and CastomSettingsCommand are registered without a CanExecute
            // handler.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(MainWindowCommands.HardwareSettings, HardwareSettingsExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(MainWindowCommands.CastomSettingsCommand, CastomSettingsExecuted));

            CommandBinding cbExecuteOscilloscope = new CommandBinding(MainWindowCommands.ExecuteOscilloscope, ExecuteOscilloscopeExecuted, CanExecuteOscilloscopeExecuted);
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), cbExecuteOscilloscope);

            CommandBinding cbZoomUp = new CommandBinding(MainWindowCommands.ScalingUp, ScalingUpExecute, CanScalingUpExecute);
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), cbZoomUp);
            CommandBinding cbZoomDown = new CommandBinding(MainWindowCommands.ScalingDown, ScalingDownExecute, CanScalingDownExecute);
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), cbZoomDown);
            CommandBinding cbZoomReset = new CommandBinding(MainWindowCommands.ScalingReset, ScalingResetExecute, CanScalingResetExecute);
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), cbZoomReset);
        }
        #endregion

        #region Properties
        /// <summary>
        /// RetomInfo exposes the held Info instance. The virtual digital input and output lists are
        /// read from it on each get, so they show its current content.
        /// </summary>
        public Info RetomInfo
        {
            get { return _retomInfo; }
        }
        public IEnumerable<DigitalInputInfo> VirtualDiditalInputs
        {
            get { return _retomInfo.VirtualDigitalInputs; }
        }
        public IEnumerable<DigitalOutputInfo> VirtualDiditalOutputs
        {
            get { return _retomInfo.VirtualDigitalOutputs; }
        }
        #endregion

        #region Private Methods
        private void InitWaitingDialog()
        {
            // The worker is created only in interactive mode, and AddWaitPopUpStatus checks the
            // same flag, so no popup work runs otherwise.
            if (_InteractiveMode)
            {
                _showDialogWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
                _showDialogWorker.DoWork += WaitingDialogWork;
                _showDialogWorker.RunWorkerCompleted += WaitingDialogComplete;
            }
        }

        void WaitingDialogWork(object sender, DoWorkEventArgs e)
        {
            // The loop runs on the worker thread until _isWorkerRunning is cleared. The pending
            // keys are copied under _lockWaiteEvent, so the UI calls that follow never hold that
            // lock.
            _isWorkerRunning = true;
            bool firstQuick = true;
            ObservableCollectionEx<RetomCommandsListType> message_list = new ObservableCollectionEx<RetomCommandsListType>();
            while (_isWorkerRunning)
            {
                List<RetomCommandsListType> waitingPopupCommandsCollection;
                lock (_lockWaiteEvent)
                    waitingPopupCommandsCollection = _waitingPopupCommandsDictionary.Keys.ToList();
                if (waitingPopupCommandsCollection.Any())
                {
                    // firstQuick is true on the first pass and after each signal. After a
                    // 10-second timeout with no signal it is false, and a nonempty list is not
                    // shown again on that pass.
                    if (firstQuick)
                    {
                        // The popup is created once, on the UI thread, over the shared
                        // message_list. Later passes only refill that list and show the same
                        // window again.
                        if (_waitingPopupWindow == null)
                            Invoke(() =>
                            {
                                message_list.Clear();
                                message_list.AddRange(waitingPopupCommandsCollection);
                                _waitingPopupWindow = WaitingPopup.ShowMessage(message_list, Parent as Window);
                                _waitingPopupWindow.Closed += WaitingPopupWindow_Closed;
                            });
                        Invoke(() =>
                        {
                            message_list.Clear();
                            message_list.AddRange(waitingPopupCommandsCollection);
                            if (_waitingPopupWindow != null)
                            {
                                _waitingPopupWindow.Show();
                            }
                        });
                    }
                }
                else
                {
                    // With no pending commands the popup is hidden but not closed, so it can be
                    // shown again without being recreated.
                    Invoke(() =>
                    {
                        if (_waitingPopupWindow != null)
                        {
                            _waitingPopupWindow.Hide();
                        }
                    });
                }
                // The wait lasts up to 10 seconds for AddWaitPopUpStatus or RemoveWaitPopUpStatus
                // to signal a change in the list.
                firstQuick = _showDialogWorker_ChangeListCommandEvent.WaitOne(10000);
            }
        }

        void WaitingDialogComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            Invoke(() =>
            {
                // Once the worker ends, the popup is closed on the UI thread and the field is
                // cleared, so the next run creates a new window.
                _waitingPopupWindow.Close(true);
            });
            _waitingPopupWindow = null;
            _isWorkerRunning = false;
        }
        private void AddWaitPopUpStatus(Retom Retom, DriverCommandsEnum Command)
        {
            if (_InteractiveMode)
            {
                IEnumerable<KeyValuePair<RetomCommandsListType, int>> command;
                lock (_lockWaiteEvent)
                    command = _waitingPopupCommandsDictionary.Where(x => x.Key.Retom == Retom && x.Key.Command == Command).ToList();
                RetomCommandsListType command_type = null;
                int count = 1;
                if (command.Any())
                {
                    command_type = command.First().Key;
                    count = command.First().Value + 1;
                    lock (_lockWaiteEvent)
                        _waitingPopupCommandsDictionary[command_type] = count;
                }
                else
                {
                    command_type = new RetomCommandsListType(Command, Retom);
                    lock (_lockWaiteEvent)
                    {
                        // A new key changes the dictionary's size, so it is added under the lock
                        // the worker's enumeration can race with. Updating an existing count takes
                        // the same lock.
                        _waitingPopupCommandsDictionary.Add(command_type, count);
                    }
                    Console.WriteLine("*** WatchDog Start: Retom='{2}' Command='{0}' Count='{1}'", Command, count, Retom);
                    // The worker is touched only when a new pair is added. If it is not running
                    // and not busy it is started; otherwise it is woken through the change event.
                    // _lockDialogEvent keeps two callers from both starting it.
                    lock (_lockDialogEvent)
                        if (!_isWorkerRunning && !_showDialogWorker.IsBusy)
                            _showDialogWorker.RunWorkerAsync();
                        else
                            _showDialogWorker_ChangeListCommandEvent.Set();
                }
            }
        }
        private void RemoveWaitPopUpStatus(Retom Retom, DriverCommandsEnum Command)
        {
            IEnumerable<KeyValuePair<RetomCommandsListType, int>> command;
            lock (_lockWaiteEvent)
                command = _waitingPopupCommandsDictionary.Where(x => x.Key.Retom == Retom && x.Key.Command == Command).ToList();
            // A remove for a pair with no entry is ignored, so an unmatched remove cannot drive a
            // count below zero.
            if (!command.Any())
                return;
            RetomCommandsListType command_type = command.First().Key;
            int count = command.First().Value;
            Console.WriteLine("*** WatchDog Stop: Retom='{2}' Command='{0}' Count='{1}'", Command, count, Retom);
            lock (_lockWaiteEvent)
                _waitingPopupCommandsDictionary[command_type] = --count;
            // At zero the entry is dropped, and a running worker is woken so it can hide the popup
            // when no other command is pending.
            if (count == 0)
            {
                lock (_lockWaiteEvent)
                {
                    _waitingPopupCommandsDictionary.Remove(command_type);
                }
                if (_isWorkerRunning)
                    _showDialogWorker_ChangeListCommandEvent.Set();
            }
        }

        private void InitLocalHardwareSettings()
        {
            int programUid = ProgrammUID.GetProgramUid();
            // Only programs flagged for local hardware settings push the configuration here.
            if (ProgrammUID.IsProgrammWithLocalHardwareSettings(programUid))
            {
                SendRetomConfig();
            }
        }

        protected void SendRetomConfig()
        {
            Info retomInfo = _retomInfo;
            // The configuration is sent only over a connected client and not while XML data is
            // loading. A BasePoolException from the send is caught and ignored.
            if (retomInfo != null && retomInfo.Client != null && retomInfo.Client.IsConnected &&
                !retomInfo.LoadXmlData)
                try
                {
                    retomInfo.Client.SetRetomConfig(_retomInfo.XSerialize());
                }
                catch (BasePoolException) { }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// The Info event handlers forward to overridable On... methods, so derived view models can
        /// react to start, stop, MMS and sync changes.
        /// </summary>
        private void RetomInfo_StopEvent(object sender, RetomStartStopEventArgs e)
        {
            OnStopRetomEvent(sender, e);
        }

        private void RetomInfo_StartEvent(object sender, RetomStartStopEventArgs e)
        {
            OnStartRetomEvent(sender, e);
        }
        private void RetomInfo_MmsStateChanged(object sender, MmsStateEventArgs e)
        {
            OnMmsStateChanged(sender, e);
        }
        private void RetomInfo_SyncStateChanged(object sender, SyncStateEventArgs e)
        {
            OnSyncStateEvent(e);
        }
        private void RetomInfo_InfoChangeCompliteLoadEvent(object sender, EventArgs e)
        {
            // Analog-output changes collected during the load are replayed once it completes. They
            // are grouped by key Max, Min and Ratio, each group carries its distinct items, and
            // the list is then cleared so each change is raised only once.
            UpdateRetomInfoSupportState();
            if (_analogOutputsAssyncChangeList.Any())
            {
                IEnumerable<ChangeKeyStruct> max = _analogOutputsAssyncChangeList.Where(x => x.Key.Equals("Max"));
                if (max.Any()) OnAnalogOutputsMaximumDataAssyncChanged(this, new InfoEventArgs(InfoChangeEventEnum.UpdateProtectionMmsLogics, this, null, max.Select(x => x.Item).Distinct().ToList()));
                max = _analogOutputsAssyncChangeList.Where(x => x.Key.Equals("Min"));
                if (max.Any()) OnAnalogOutputsMinimumDataAssyncChanged(this, new InfoEventArgs(InfoChangeEventEnum.UpdateProtectionMmsLogics, this, null, max.Select(x => x.Item).Distinct().ToList()));
                max = _analogOutputsAssyncChangeList.Where(x => x.Key.Equals("Ratio"));
                if (max.Any()) OnAnalogOutputsKRatioDataAssyncChanged(this, new InfoEventArgs(InfoChangeEventEnum.UpdateProtectionMmsLogics, this, null, max.Select(x => x.Item).Distinct().ToList()));
                _analogOutputsAssyncChangeList.Clear();
            }
        }

        private void RetomDriver_OnFaultEvent(Retom retom, RetomFaultArgs e)
        {
            // The fault is handed to _uiFactory, so OnFaultRetomEvent runs as a task there rather
            // than inline on the raising thread.
            _uiFactory.StartNew(() =>
            {
                OnFaultRetomEvent(retom, e);
            });
        }

        private void RetomDriver_OnFaultEvent(object sender, RetomFaultArgs e)
        {
            // The object-sender overload casts to Retom, which gives null when the sender is not a
            // Retom.
            RetomDriver_OnFaultEvent(sender as Retom, e);
        }

        private void RetomInfo_MmsFaults(object sender, MmsFaultEventArgs e)
        {
            // MMS faults are dropped while the report manager mutes them; otherwise they are
            // handled through _uiFactory.
            if (!(_retomInfo.MmsLogic.MmsReportManager.MuteMmsFaults))
            {
                _uiFactory.StartNew(() =>
                {
                    OnFaultMmsEvent(e);
                });
            }
        }
        #endregion
    }
}
