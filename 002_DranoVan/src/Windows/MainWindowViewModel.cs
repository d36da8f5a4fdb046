/*
 * Holds the main-window view model's commands and its device connect and start logic. Each command
 * property builds a RelayCommand the first time it is read and then keeps it. The command runs a
 * virtual or abstract method and, for most commands, uses a Can... property to decide whether it
 * is enabled. Connect toggles the device link: on success it posts work through _uiFactory that
 * notifies the working devices and ends in OnConnected; on disconnect it notifies them, stops a
 * running test first and ends in OnDisconnected. Start checks hardware support, makes sure at
 * least one device is chosen, sets the test flags and hands off to
 * ConnectAndPowerOnAndStartProcess. The hardware-window geometry properties read and write the
 * hardware window model, and they move the window back onto the current screen when its stored
 * bounds fall outside it.
 */
namespace DranoVan.Windows
{
    #region Using Directive(s)

    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Resources;
    using System.Windows.Shell;
    using System.Windows.Threading;

    using CalvaZa.Tools;
    using CalvaZa.Tools.Linq;

    using RetDriver.Info;
    using RetDriver.Info.Base;
    using RetDriver.Info.Commands;

    using DranoVan.Diagnostics;
    using DranoVan.Language;
    using DranoVan.RetomConfig.View;
    using DranoVan.RetomConfig.View.RetomListDialogs;
    using DranoVan.Threading.Communication.Base;
    using DranoVan.Windows.Base;
    using DranoVan.Windows.Core;
    using DranoVan.Windows.Model;
    using DranoVan.Windows.Resources;
    using Screen = System.Windows.Forms.Screen;

    using WpfPoint = System.Windows.Point;

    using RetomConfigInfoSupport = DranoVan.RetomConfig.Resources.RetomConfigLocalization.RetomInfoSupport;

    #endregion

    /// <summary>
    /// Представляет вью-модель главного окна програмы.
    /// </summary>
    public abstract partial class MainWindowViewModel : ViewModelBase
    {
        #region Private Fields and Constants

        /// <summary>
        /// Backing fields for the command properties; each stays null until its property is first
        /// read, then holds the one RelayCommand handed out from then on.
        /// </summary>
        private RelayCommand _fileOpenCommand;
        private RelayCommand _fileSaveCommand;
        private RelayCommand _fileSaveAsCommand;
        private RelayCommand _fileNewCommand;

        private RelayCommand _exitCommand;

        private RelayCommand _hardwareSettingsCommand;
        private RelayCommand _connectCommand;
        private RelayCommand _startCommand;
        private RelayCommand _pauseCommand;
        private RelayCommand _stopCommand;
        private RelayCommand _powerCommand;

        private RelayCommand _clearCommand;
        private RelayCommand _reportCommand;
        private RelayCommand _testObjectCommand;
        private RelayCommand _aboutBoxCommand;

        private RelayCommand _helpCommand;
        private RelayCommand _informationCommand;
        private RelayCommand _setLanguageCommand;

        private RelayCommand _showTableHeadersCommand;
        private RelayCommand _groupingItemsCommand;
        private RelayCommand _smallHeadersCommand;
        private RelayCommand _addGridCommand;

        private RelayCommand _resetControlCommand;
        private RelayCommand _zoomUpCommand;
        private RelayCommand _zoomDownCommand;

        private RelayCommand _templateCommand;

        private RelayCommand _viewConfigCommand;

        /// <summary>
        /// The next four flags are hidden from debugger variable windows by
        /// DebuggerBrowsable(Never).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _iSF_PowerOn;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _iSF_LastStepDeblokingSwitch;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _input_FaultUnderVoltage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _input_VoltageAlarm;

        private BackgroundWorker _showDialogWorker;

        private string _InfoSupportMessage;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Представляет команду открытия iml файла с сервера.
        /// </summary>
        public abstract void FileOpen();

        /// <summary>
        /// Представляет команду сохранения iml файла на сервер.
        /// </summary>
        public abstract void FileSave();

        /// <summary>
        /// Представляет команду сохранения iml файла на сервере под другим именем.
        /// </summary>
        public abstract void FileSaveAs();

        /// <summary>
        /// Представляет команду создания нового файла конфигурации.
        /// </summary>
        public abstract void FileNew();

        #endregion

        /// <summary>
        /// Win32 entry point in user32.dll that switches to the window with handle hWnd; fAltTab
        /// asks for Alt+Tab style switching. Being static extern, it is called without an instance.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        /// <summary>
        /// Turns the hardware window's stored position and size into a pixel rectangle by
        /// multiplying X and width by scale.Width and Y and height by scale.Height, truncating
        /// through the int casts. For example, Left 100 and Width 800 at scale 1.25 give X 125 and
        /// Width 1000, which is the form ScreenHelper.IsWindowOnScreen receives.
        /// </summary>
        private System.Drawing.Rectangle GetScaledHWWindowBounds(System.Windows.Size scale)
        {
            return new System.Drawing.Rectangle(
                (int) (_mainWindowModel.HardwareWindow.WindowLeft * scale.Width),
                (int) (_mainWindowModel.HardwareWindow.WindowTop * scale.Height),
                (int) (_mainWindowModel.HardwareWindow.WindowWidth * scale.Width),
                (int) (_mainWindowModel.HardwareWindow.WindowHeight * scale.Height)
                );
        }

        /// <summary>
        /// Passes straight through to the hardware window model; Start sets it to the device-finder
        /// tab before opening the add-device wizard.
        /// </summary>
        private RetomConfigTabContent HWSelectedTab
        {
            get { return _mainWindowModel.HardwareWindow.SelectedTab; }
            set
            {
                _mainWindowModel.HardwareWindow.SelectedTab = value;
            }
        }

        /// <summary>
        /// Reading this can change the model: if ScreenHelper finds the scaled bounds off screen,
        /// the stored top is moved to the top of _currentScreen's working area, divided by the
        /// scale to undo scaling. With a working area top of 40 pixels and scale 1.25, the stored
        /// top becomes 32. The setter stores any value unchecked.
        /// </summary>
        private double HWWindowTop
        {
            get
            {
                var scale = ScreenHelper.GetScaleFactorNative();
                if (!ScreenHelper.IsWindowOnScreen(GetScaledHWWindowBounds(scale)))
                {
                    _mainWindowModel.HardwareWindow.WindowTop = _currentScreen.WorkingArea.Top / scale.Height;
                }
                return _mainWindowModel.HardwareWindow.WindowTop; 
            }
            set { _mainWindowModel.HardwareWindow.WindowTop = value; }
        }
        /// <summary>
        /// Same on-screen check as HWWindowTop, but it corrects only the left edge, using the
        /// working area's left divided by scale.Width. Each getter checks the bounds as they stand
        /// when it is read, so a top already corrected by HWWindowTop can let this check pass.
        /// </summary>
        private double HWWindowLeft
        {
            get
            {
                var scale = ScreenHelper.GetScaleFactorNative();
                if (!ScreenHelper.IsWindowOnScreen(GetScaledHWWindowBounds(scale)))
                {
                    _mainWindowModel.HardwareWindow.WindowLeft = _currentScreen.WorkingArea.Left / scale.Width;
                }
                return _mainWindowModel.HardwareWindow.WindowLeft;
            }
            set { _mainWindowModel.HardwareWindow.WindowLeft = value; }
        }
        /// <summary>
        /// Width, height and state pass straight to the hardware window model with no screen check.
        /// </summary>
        private double HWWindowWidth
        {
            get { return _mainWindowModel.HardwareWindow.WindowWidth; }
            set { _mainWindowModel.HardwareWindow.WindowWidth = value; }
        }
        private double HWWindowHeight
        {
            get { return _mainWindowModel.HardwareWindow.WindowHeight; }
            set { _mainWindowModel.HardwareWindow.WindowHeight = value; }
        }
        private WindowState HWWindowState
        {
            get { return _mainWindowModel.HardwareWindow.WindowState; }
            set {
                _mainWindowModel.HardwareWindow.WindowState = value; }
        }

        #region File Commands

        /// <summary>
        /// Получает комманду открытия файла.
        /// </summary>
        public virtual ICommand FileOpenCommand
        {
            get
            {
                // Created on first read only; later reads return the same instance, so bindings
                // and any RaiseCanExecuteChanged calls act on one object.
                if (_fileOpenCommand == null)
                {
                    _fileOpenCommand = new RelayCommand(
                        param =>
                            {
                                // A running test is stopped before FileOpen so the configuration
                                // is not replaced while the generator runs.
                                if (IsRetomRunning)
                                {
                                    Stop();
                                }

                                FileOpen();

                                // After loading, a connected client is sent the serialized form of
                                // _retomInfo from XSerialize, so the device gets the opened
                                // configuration; with no info object, no client or no live
                                // connection the push is skipped.
                                if (_retomInfo != null && _retomInfo.Client != null &&
                                        _retomInfo.Client.IsConnected)
                                    _retomInfo.Client.SetRetomConfig(_retomInfo.XSerialize());

                                // The loaded configuration now stands, so the pending
                                // hardware-settings change flag is cleared; the save, save-as and
                                // new commands clear it the same way after their action.
                                _isHardwareSettingsChange = false;
                            },
                        param => CanFileOpen);
                }
                return _fileOpenCommand;
            }
        }

        /// <summary>
        /// Получает комманду сохранения файла.
        /// </summary>
        public virtual ICommand FileSaveCommand
        {
            get
            {
                if (_fileSaveCommand == null)
                {
                    _fileSaveCommand = new RelayCommand(
                        param =>
                            {
                                FileSave();
                                _isHardwareSettingsChange = false;
                            },
                        param => CanFileSave);
                }
                return _fileSaveCommand;
            }
        }

        /// <summary>
        /// Получает комманду сохранения файла под другим именем.
        /// </summary>
        public virtual ICommand FileSaveAsCommand
        {
            get
            {
                if (_fileSaveAsCommand == null)
                {
                    _fileSaveAsCommand = new RelayCommand(
                        param =>
                        {
                            FileSaveAs();
                            _isHardwareSettingsChange = false;
                        },
                        param => CanFileSaveAs);
                }
                return _fileSaveAsCommand;
            }
        }

        /// <summary>
        /// Получает комманду создания нового файла.
        /// </summary>
        public virtual ICommand FileNewCommand
        {
            get
            {
                if (_fileNewCommand == null)
                {
                    _fileNewCommand = new RelayCommand(
                        param =>
                        {
                            FileNew();
                            _isHardwareSettingsChange = false;
                        },
                        param => CanFileNew);
                }
                return _fileNewCommand;
            }
        }

        #endregion

        #region Exit Command

        /// <summary>
        /// Получает комманду закрытия програмы.
        /// </summary>
        public virtual ICommand ExitCommand
        {
            get
            {
                if (_exitCommand == null)
                {
                    // Exit runs only while CanExit is true; the predicate is asked again each time
                    // the command's enablement is queried.
                    _exitCommand = new RelayCommand(param => Exit(), param => this.CanExit);
                }
                return _exitCommand;
            }
        }

        #endregion

        #region Connection Commands
        
        /// <summary>
        /// Получает команду установления и разрыва соединения с Ретом.
        /// </summary>
        public ICommand ConnectCommand
        {
            get
            {
                if (_connectCommand == null)
                {
                    _connectCommand = new RelayCommand(param => Connect(), param => CanConnect);
                }
                return _connectCommand;
            }
        }
        /// <summary>
        /// The setter raises notifications only on a real change: IsConnected, then CanConnect,
        /// then the connect command's CanExecuteChanged so controls bound to it refresh. The null
        /// check is needed because the command exists only after ConnectCommand has been read once.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            protected set
            {
                if (_isConnected != value)
                {
                    _isConnected = value;
                    RaisePropertyChanged("IsConnected");
                    RaisePropertyChanged(() => CanConnect);
                    if (_connectCommand != null) _connectCommand.RaiseCanExecuteChanged();
                }
            }
        }
        
        /// <summary>
        /// Получает команду запуска генератора.
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                if (_startCommand == null)
                {
                    // Start() here resolves to the parameterless overload, which forwards to the
                    // full Start with default settings.
                    _startCommand = new RelayCommand(param => Start(), param => CanStart);
                }
                return _startCommand;
            }
        }

        /// <summary>
        /// Получает команду остановки генератора.
        /// </summary>
        public ICommand PauseCommand
        {
            get
            {
                if (_pauseCommand == null)
                {
                    _pauseCommand = new RelayCommand(param => Pause(), param => CanPause);
                }
                return _pauseCommand;
            }
        }

        /// <summary>
        /// Получает команду сброса генератора.
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    // Stop is also called by FileOpen and, with a continuation, by Connect's
                    // disconnect branch.
                    _stopCommand = new RelayCommand(param => Stop(), param => CanStop);
                }
                return _stopCommand;
            }
        }

        /// <summary>
        /// Получает комманду выключения генератора.
        /// </summary>
        public ICommand PowerCommand
        {
            get
            {
                if (_powerCommand == null)
                {
                    _powerCommand = new RelayCommand(param => Power(), param => CanPower);
                }
                return _powerCommand;
            }
        }

        [DependsOn("_retomInfo.IsPowerOn")]
        public bool IsPowerOn
        {
            // True only when the device reports power on and does not report power off; both flags
            // come from _retomInfo, which must be non-null when this is read.
            get { return _retomInfo.IsPowerOn && !_retomInfo.IsPowerOff; }
        }

        /// <summary>
        /// Получает комманду выбора параметров железа.
        /// </summary>
        public ICommand HardwareSettingsCommand
        {
            get
            {
                if (_hardwareSettingsCommand == null)
                {
                    // HardwareSettings is also called from Start's device prompt loop, with
                    // _isNeedOpenHWSettingsDialog held false for that call.
                    _hardwareSettingsCommand = new RelayCommand(param => HardwareSettings(), param => CanHardwareSettings);
                }
                return _hardwareSettingsCommand;
            }
        }

        #endregion

        #region Help Commands

        /// <summary>
        /// Получает команду открытия окна "О программе".
        /// </summary>
        public ICommand AboutBoxCommand
        {
            get
            {
                if (_aboutBoxCommand == null)
                {
                    _aboutBoxCommand = new RelayCommand(param => AboutBox(), param => CanAboutBox);
                }
                return _aboutBoxCommand;
            }
        }

        /// <summary>
        /// Получает команду вывода окна справки.
        /// </summary>
        public ICommand HelpCommand
        {
            // DoHelpCommand is passed as a method group, so it receives the command parameter;
            // enablement comes from CanHelpCommand.
            get { return _helpCommand ?? (_helpCommand = new RelayCommand(DoHelpCommand, (param) => CanHelpCommand)); }
        }
        public ICommand InformationCommand
        {
            // Built with only an execute action, DoInformationCommand, and no enable predicate.
            get { return _informationCommand ?? (_informationCommand = new RelayCommand(DoInformationCommand)); }
        }

        public ICommand SetLanguageCommand
        {
            // SetLanguage and CanSetLanguage are both passed as method groups, so each receives
            // the command parameter.
            get { return _setLanguageCommand ?? (_setLanguageCommand = new RelayCommand(SetLanguage, CanSetLanguage)); }
        }
        
        #endregion

        #region Window Commands

        /// <summary>
        /// Получает команду обнуления позиций контролов.
        /// </summary>
        public ICommand ResetControlsCommand
        {
            // ResetControls is passed as a method group and receives the parameter; the
            // CanResetControls check ignores it. AddGridCommand below follows the same shape.
            get { return _resetControlCommand ?? (_resetControlCommand = new RelayCommand(ResetControls, param => CanResetControls)); }
        }

        public ICommand AddGridCommand
        {
            get { return _addGridCommand ?? (_addGridCommand = new RelayCommand(AddGridControls, param => CanAddGrid)); }
        }

        #endregion

        #region Test Commands

        /// <summary>
        /// Получает команду отображения основного окна програмы тестирования.
        /// </summary>
        public ICommand ClearCommand
        {
            // Same create-once pattern as the other commands, written as an if without braces; the
            // return runs on every read.
            get { if (_clearCommand == null)
                _clearCommand = new RelayCommand(param => Clear(), param => CanClearCommand);
                    return _clearCommand;
            }
        }

        /// <summary>
        /// Получает команду отображения основного окна регистратора аварий.
        /// </summary>
        public ICommand ReportCommand
        {
            get { if (_reportCommand == null)
                    _reportCommand = new RelayCommand(param => Report(), param => CanReportCommand);
                      return _reportCommand;
            }
        }

        /// <summary>
        /// Получает команду отображения основного окна гармонических блокировок.
        /// </summary>
        public ICommand TestObjectCommand
        {
            get
            {
                if (_testObjectCommand == null)
                    _testObjectCommand = new RelayCommand(param => TestObject(), param => CanTestObjectCommand);
                    return _testObjectCommand;
            }
        }
        
        /// <summary>
        /// Получает команду приближения контролов.
        /// </summary>
        public ICommand ZoomUpCommand
        {
            get { return _zoomUpCommand ?? (_zoomUpCommand = new RelayCommand(ZoomUpControl, param => CanZoomUpControl)); }
        }

        /// <summary>
        /// Получает команду отдаления контролов.
        /// </summary>
        public ICommand ZoomDownCommand
        {
            get { return _zoomDownCommand ?? (_zoomDownCommand = new RelayCommand(ZoomDownControl, param => CanZoomDownControl)); }
        }

        public ICommand TemplateCommand
        {
            // Unlike the other Can... checks here, CanTemplateCommand receives the command
            // parameter, so enablement can vary with what the control passes.
            get { return _templateCommand ?? (_templateCommand = new RelayCommand(DoTemplateCommand, param => CanTemplateCommand(param))); }
        }
        #endregion

        #region Configuration Commands
        
        public ICommand ShowTableHeadersCommand
        {
            // The table header, small header and grouping commands are built without an enable
            // predicate and ignore their parameter.
            get { return _showTableHeadersCommand ?? (_showTableHeadersCommand = new RelayCommand(param => DoTableHeadersCommand()));}
        }
        
        public ICommand SmallHeadersCommand
        {
            get { return _smallHeadersCommand ?? (_smallHeadersCommand = new RelayCommand(param => DoSmallHeadersCommand())); }
        }
        
        public ICommand GroupingItemsCommand
        {
            get { return _groupingItemsCommand ?? (_groupingItemsCommand = new RelayCommand(param => DoGroupingItemsCommand())); }
        }

        /// <summary>
        /// Получает команду вывода диалога конфигурации.
        /// </summary>
        public ICommand ViewConfigCommand
        {
            get
            {
                if (_viewConfigCommand == null)
                {
                    // Built without an enable predicate; the parameter is ignored.
                    _viewConfigCommand = new RelayCommand(param => DoShowViewConfigCommand());
                }
                return _viewConfigCommand;
            }
        }
        #endregion

        #region Public Methods and Operators


        /// <summary>
        /// Устанавливает или разрывает соединение с устройством.
        /// </summary>
        public virtual void Connect(Action<MainWindowViewModel> postAction = null)
        {
            // Nothing happens when no device info is loaded.
            if (_retomInfo != null)
            {
                // Connect works as a toggle: it connects when the device is not connected or
                // reports disconnected, and otherwise disconnects.
                if (!_retomInfo.IsConnected || _retomInfo.IsDisconnected)
                {
                    // IsConnected is announced before the request is sent, so bindings reread it
                    // right away.
                    RaisePropertyChanged(() => IsConnected);
                    try
                    {
                        // ConnectCommand takes a success callback and an error callback. The error
                        // callback shows the exception text under the localized error title in a
                        // blocking box; exceptions thrown while issuing the request are handled by
                        // the catch blocks below instead.
                        _retomInfo.RetomCommands.ConnectCommand(retomCommands =>
                                                                    {
                                                                        // соединение установлено
                                                                        using (
                                                                                new LogMessage(
                                                                                        "Установлено соединение с Ретомом",
                                                                                        ReportLanguageManager.Error,
                                                                                        _retomInfo.ErrorLogger,
                                                                                        ReportLanguageManager.OK))
                                                                        {
                                                                            // Device and UI updates go through _uiFactory in a
                                                                            // fixed order: the command object's OnConnect, block
                                                                            // further connect attempts, refresh CanConnect and
                                                                            // CanStart, call OnConnect on each working device,
                                                                            // and last OnConnected with postAction, so
                                                                            // postAction sees every device already notified.
                                                                            _uiFactory.StartNew(() =>
                                                                                                    {
                                                                                                        retomCommands.OnConnect();
                                                                                                        _isCanConnect = false;
                                                                                                        RaisePropertyChanged(() => CanConnect);
                                                                                                        
                                                                                                        RaisePropertyChanged(() => CanStart);
                                                                                                        
                                                                                                        _retomInfo.WorkingRetoms.ForEach(
                                                                                                                retom => retom.OnConnect());
                                                                                                        OnConnected(postAction);
                                                                                                    });
                                                                        }
                                                                    }, exc =>
                                                                            DranoVan.Windows.Core.MessageBox.Show(Parent as System.Windows.Window, exc.Message, DranoVan.Windows.Resources.LanguageResource.GetResource(null).Error_Title, MessageBoxButton.OK,
                                                MessageBoxImage.Hand));
                    }
                    catch(BasePoolException exc)
                    {
                        // Pool and info errors raised while issuing the request are shown and
                        // Connect returns; apart from the IsConnected notification, no state has
                        // changed at that point.
                        DranoVan.Windows.Core.MessageBox.Show((Window)Parent, exc.Message, exc.ExceptionTitle , MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    catch (RetDriver.Info.InfoException exc)
                    {
                        DranoVan.Windows.Core.MessageBox.Show((Window)Parent, exc.Message, DranoVan.Windows.Resources.LanguageResource.GetResource(null).Error_Title, MessageBoxButton.OK,
                                                MessageBoxImage.Hand);
                        return;
                    }
                }
                else
                {
                    // Disconnect branch: connecting and starting are locked out and
                    // _is_disconnecting stays set until OnDisconnected clears it.
                    _isCanConnect = false;
                    _is_disconnecting = true;
                    RaisePropertyChanged(() => CanConnect);
                    RaisePropertyChanged(() => CanStart);

                    // Every working device is told of the disconnect before the driver request is
                    // sent.
                    _retomInfo.WorkingRetoms.ForEach(
                            retom =>
                                {
                                    retom.OnDisconnect();
                                });

                    // A running test is stopped first and the disconnect request is issued from
                    // Stop's completion action, so the link is not cut while the generator still
                    // runs.
                    if (IsRetomRunning)
                    {
                        Stop(() =>
                             _retomInfo.RetomCommands.DisconnectCommand(retomCommands =>
                                                                        {
                                                                            // разрыв соединения с Ретом успешно произведен
                                                                            using (
                                                                                    new LogMessage(
                                                                                            "Разорванно соединение с Ретом",
                                                                                            ReportLanguageManager.Error,
                                                                                            _retomInfo.ErrorLogger,
                                                                                            ReportLanguageManager.OK))
                                                                            {
                                                                                // On success the command object's OnDisconnect and
                                                                                // then OnDisconnected are posted through _uiFactory,
                                                                                // inside the LogMessage scope.
                                                                                _uiFactory.StartNew(() =>
                                                                                                        {
                                                                                                            retomCommands.OnDisconnect();
                                                                                                            OnDisconnected();
                                                                                                        });
                                                                            }
                                                                        }));
                    }
                    else
                    {
                            // With no test running, the disconnect is sent at once; null is passed
                            // as the error callback.
                            _retomInfo.RetomCommands.DisconnectCommand(retomCommands =>
                                                                       {
                                                                           // разрыв соединения с Ретом успешно произведен
                                                                           using (
                                                                                   new LogMessage(
                                                                                           "Разорванно соединение с Ретом",
                                                                                           ReportLanguageManager.Error,
                                                                                           _retomInfo.ErrorLogger,
                                                                                           ReportLanguageManager.OK))
                                                                           {
                                                                               _uiFactory.StartNew(() =>
                                                                                                       {
                                                                                                           retomCommands.OnDisconnect();
                                                                                                           OnDisconnected();
                                                                                                       });
                                                                           }
                                                                       }, null);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the next overload with no post action.
        /// </summary>
        [Obsolete("use method Start(Action<MainWindowViewModel> postAction, Base.StartTestSettings settings)")]
        public virtual void Start()
        {
            Start(null);
        }
        
        [Obsolete("use method Start(Action<MainWindowViewModel> postAction, Base.StartTestSettings settings)")]
        public virtual void Start(Action<MainWindowViewModel> postAction)
        {
            // Wraps a default completion command that calls OnStartTestComplite into new
            // StartTestSettings, then runs the full Start.
            Start(postAction, new StartTestSettings(new RelayCommand(param =>
                {
                    OnStartTestComplite();
                })));
        }

        /// <summary>
        /// Validates hardware support, ensures at least one working device, sets the in-test flags,
        /// then lets ConnectAndPowerOnAndStartProcess do the work. Every failure after the null
        /// guard ends in OnStartFailed, except when the user declines to choose a device, which
        /// returns without it.
        /// </summary>
        public virtual void Start(Action<MainWindowViewModel> postAction, StartTestSettings settings)
        {
            if (_retomInfo == null) return;
            string hwErrorMessage;
            // HasRetomInfoSupportErrors checks _retomInfo for the current IsAdvancedMode and, when
            // it finds errors, returns their text in hwErrorMessage; that text is shown and the
            // start is abandoned.
            if (HasRetomInfoSupportErrors(_retomInfo, IsAdvancedMode, out hwErrorMessage))
            {
                MessageBoxResult result = DranoVan.Windows.Core.MessageBox.Show(Parent as Window, hwErrorMessage, RetomConfigInfoSupport.Title.GetValue(null),
                                    MessageBoxButton.OK, MessageBoxImage.Hand);
                OnStartFailed();
            }
            else
            {
                // Keeps asking until at least one working device exists. Yes or OK opens the
                // device-finder tab and the add-device wizard; any other answer, such as No or
                // Cancel, ends Start with no flags changed.
                while (!_retomInfo.WorkingRetoms.Any())
                {
                    MessageBoxResult result = DranoVan.Windows.Core.MessageBox.Show(Parent as Window,
                                                              DranoVan.Windows.Resources.LanguageResource
                                                                                        .GetResource(null)
                                                                                        .MainWindow_SelectDevice,
                                                              DranoVan.Windows.Resources.LanguageResource
                                                                                        .GetResource(null)
                                                                                        .MainWindow_SelectDevice_Title,
                                                              MessageBoxButton.YesNoCancel,
                                                              MessageBoxImage.Hand);

                    if (result == MessageBoxResult.Yes || result == MessageBoxResult.OK )
                    {
                        HWSelectedTab = DranoVan.RetomConfig.View.RetomConfigTabContent.RetomFinder;
                        var dialog = new AddNewRetomWizard(false, _retomInfo.WorkingRetoms, _retomInfo);
                        var isshowed = false;
                        // isshowed reports whether the wizard actually appeared; only then is
                        // HardwareSettings run, with _isNeedOpenHWSettingsDialog false during the
                        // call and set to true afterwards.
                        dialog.ShowDialog(out isshowed);
                        if(isshowed)
                        {
                            _isNeedOpenHWSettingsDialog = false;
                            HardwareSettings();
                            _isNeedOpenHWSettingsDialog = true;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // With null settings the test is not waited on for a custom end; otherwise
                // IsCastomEndTest decides.
                _is_wait_test_complete = settings != null ? settings.IsCastomEndTest : false;
                // The in-test and starting flags are set before the start attempt, and CanStart
                // and the start command are refreshed so bound controls reread their state.
                _is_in_test = true;
                _is_starting = true;
                RaisePropertyChanged(() => CanStart);
                ((RelayCommand)StartCommand).RaiseCanExecuteChanged();
                try
                {
                    
                    // A false result from ConnectAndPowerOnAndStartProcess clears _is_starting and
                    // reports failure through OnStartFailed.
                    if (!ConnectAndPowerOnAndStartProcess(postAction, settings))
                    {
                        _is_starting = false;
                        
                        OnStartFailed();
                        return;
                    }
                }
                catch (BasePoolException poolex)
                {
                    _is_starting = false;
                    // The message box is posted through _uiFactory, while OnStartFailed is called
                    // directly on the current thread right after posting.
                    _uiFactory.StartNew(() =>
                    {
                        DranoVan.Windows.Core.MessageBox.Show((Window)Parent, poolex.Message, poolex.ExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    });

                    OnStartFailed();
                }
                catch (RetDriver.Info.InfoException ex)
                {
                    _is_starting = false;
                    _uiFactory.StartNew(() =>
                        {
                            DranoVan.Windows.Core.MessageBox.Show((Window)Parent, ex.Message, ex.ExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        });

                    OnStartFailed();
                }
            }
        }

        /// <summary>
        /// Empty virtual hook for subclasses to override.
        /// </summary>
        protected virtual void Started()
        {
        }

        /// <summary>
        /// Runs on the UI thread once the devices are connected, and hands on to postAction.
        /// </summary>
        protected virtual void OnConnected(Action<MainWindowViewModel> postAction)
        {
            // A null postAction is skipped; otherwise it receives this view model, which is how
            // Connect(postAction) chains further work once connected.
            if (postAction != null) postAction(this);
        }

        /// <summary>
        /// Runs on the UI thread once the devices are disconnected: connect and start are
        /// allowed again.
        /// </summary>
        protected virtual void OnDisconnected()
        {
            // Clears the flag set by Connect's disconnect branch before connecting is allowed
            // again.
            _is_disconnecting = false;
            _isCanConnect = true;
            RaisePropertyChanged(() => CanConnect);
            RaisePropertyChanged(() => CanStart);
        }

        #endregion
    }
}
