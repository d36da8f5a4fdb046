/*
 * Builds the shared base window for the applications. The static constructor runs once per
 * process: it reads the command-line options, connects a MessageClient to a pipe server (the one
 * named in the options, otherwise Constants.PipeName) and can replace the working device list and
 * set its connection type. That client is then handed to Info, Logging, the localization classes
 * and each view model. Each instance merges localization and theme dictionaries, feeds device
 * types to a splash screen, and on every DataContext change rebinds size, position, state and
 * shortcuts to a MainWindowViewModel. Touch gestures scale the content's LayoutTransform, and the
 * end of dispatcher shutdown disposes the view model, the client and Info.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

using CalvaZa.Log;
using CalvaZa.Programms;
using CalvaZa.Tools;

using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Extensions;
using RetDriver.Server;

using DranoVan.Threading.Communication.Base;
using DranoVan.Threading.Communication.Client;
using DranoVan.Threading.Communication.Server;
using DranoVan.Tools;
using DranoVan.Windows.Converters;
using DranoVan.Windows.Resources;

namespace DranoVan.Windows
{
    /// <summary>
    /// Child elements written in a derived window's markup go to the Content property.
    /// </summary>
    [ContentProperty("Content")]
    public abstract class MainWindow : Window, IMainWindow, IDisposable
    {
        /// <summary>
        /// Scheduler for the synchronization context that is current when the window is
        /// constructed.
        /// </summary>
        private TaskScheduler _ui;
        /// <summary>
        /// Shared by every window in the process. It is taken from SplashApplication in the static
        /// constructor or created by SplashScreenRun, and the splash thread clears it when it
        /// closes the splash.
        /// </summary>
        private static ISplashScreen _splash = null;

        /// <summary>
        /// Set only by SplashScreenRun; the thread lives until the splash is closed.
        /// </summary>
        private static Thread SplashThread;
        /// <summary>
        /// Set by the Loaded handler registered in the constructor. The splash thread blocks on it
        /// before it closes the splash. Nothing here resets it, so a later wait returns at once.
        /// </summary>
        private static readonly ManualResetEvent ResetSplashCreated = new ManualResetEvent(false);

        /// <summary>
        /// Used as the window height when the view model's WindowHeight is NaN or below
        /// GlobalConstants.epsilon.
        /// </summary>
        [Description("Default Height")]
        public static readonly DependencyProperty DefaultHeightProperty =
                    DependencyProperty.Register("DefaultHeight", typeof(double), typeof(MainWindow),
                                                new FrameworkPropertyMetadata(350d));
        /// <summary>
        /// Used as the window width when the view model's WindowWidth is NaN or below
        /// GlobalConstants.epsilon.
        /// </summary>
        [Description("Default Width")]
        public static readonly DependencyProperty DefaultWidthProperty =
                    DependencyProperty.Register("DefaultWidth", typeof(double), typeof(MainWindow),
                                                new FrameworkPropertyMetadata(525d));
        /// <summary>
        /// Holds the DataContext whenever it is a MainWindowViewModel, and null otherwise; the
        /// DataContextChanged handler sets it.
        /// </summary>
        public static readonly DependencyProperty MainViewModelProperty =
            DependencyProperty.Register("MainViewModel", typeof(MainWindowViewModel), typeof(MainWindow),
                                        new FrameworkPropertyMetadata(null));
      /// <summary>
      /// When false, OnInitialized does not insert Generic.xaml into the application dictionaries,
      /// even if no template dictionary is present.
      /// </summary>
      public static readonly DependencyProperty AllowInsertApplicationResourcesProperty =
      DependencyProperty.Register("AllowInsertApplicationResources", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));

      /// <summary>
      /// Uses the runtime type, so a window derived in another assembly reports that assembly.
      /// </summary>
      public virtual Assembly Assembly { get => Assembly.GetAssembly(GetType()); }

        public double DefaultHeight { get { return (double)GetValue(DefaultHeightProperty); } set { SetValue(DefaultHeightProperty, value); } }
        public double DefaultWidth { get { return (double)GetValue(DefaultWidthProperty); } set { SetValue(DefaultWidthProperty, value); } }
        public MainWindowViewModel MainViewModel { get { return (MainWindowViewModel)GetValue(MainViewModelProperty); } set { SetValue(MainViewModelProperty, value); } }

        public bool AllowInsertApplicationResources { get { return (bool)GetValue(AllowInsertApplicationResourcesProperty); } set { SetValue(AllowInsertApplicationResourcesProperty, value); } }

        /// <summary>
        /// Gates the disposal of the shared client and of Info.RetomInfo when dispatcher shutdown
        /// finishes.
        /// </summary>
        public bool isEnableFindPlugins { get; set; } = true;

        public LocalizationClass Localization { get => _Localization; }
        /// <summary>
        /// Created on first need, by OnInitialized or by the DataContextChanged handler, over this
        /// window's Resources.
        /// </summary>
        private LocalizationClass _Localization = null;

        /// <summary>
        /// Shared by all windows in the process. It stays null when a MessageServer was already
        /// started here. It can be non-null but not connected, so callers test IsConnected.
        /// </summary>
        private static MessageClient _client = null;
        /// <summary>
        /// Holds the shortcuts added for the current view model, so that the next DataContext
        /// change can remove exactly those.
        /// </summary>
        private readonly List<InputBinding> _viewModelInputBindings = new List<InputBinding>();


        /// <summary>
        /// Replaced on each LanguageChangedEvent, so later log texts use the current language.
        /// </summary>
        private static ILanguageResource _cli_localization = LanguageResource.GetResource(null);

        /// <summary>
        /// Runs once, before the first MainWindow is created. The pipe connection and the device
        /// settings are therefore made before any window or view model exists.
        /// </summary>
        static MainWindow()
        {
            // Lets derived windows use the default style keyed to MainWindow.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MainWindow), new FrameworkPropertyMetadata(typeof(MainWindow)));
            if (Application.Current is SplashApplication)
            {
                _splash = SplashApplication.SplashScreen;
            }


            // The arguments are joined with spaces, and that includes the executable path that
            // GetCommandLineArgs returns first. When Deserialize returns null, all option handling
            // is skipped and only the default-pipe fallback below runs.
            Options options = Options.Deserialize(string.Join(" ", Environment.GetCommandLineArgs()));
            if (options != null)
            {
                // A pipe GUID is only used when this process is not itself the server. If the
                // connection fails, _client is still set, so the default-pipe fallback below is
                // skipped.
                if (!MessageServer.IsServerStarted && !string.IsNullOrEmpty(options.ServerPipeGUID))
                {
                    _client = new MessageClient(options.ServerPipeGUID);

                    if (_client.IsConnected)
                    {
                        Logging.LogWriteLine(string.Format(_cli_localization.Loging_ConnectedToServerMessage, options.ServerPipeGUID), Logging.LogLevelEnum.Debug, needLocalization: true);
                        // Info then works through the server's pool rather than its own.
                        Info.SetPool(_client);
                    }
                    else
                    {
                        Logging.LogWriteLine(string.Format(_cli_localization.Loging_CanNOT_ConnectedToServerMessage, options.ServerPipeGUID), Logging.LogLevelEnum.Error, needLocalization: true);
                    }
                }

                if (!string.IsNullOrEmpty(options.DeviceTypeString))
                {
                    RetomTypeEnum retomType;
                    // An unknown name is only logged and leaves the device list as it was.
                    if (!Enum.TryParse(options.DeviceTypeString, out retomType))
                    {
                        Logging.LogWriteLine(string.Format(_cli_localization.Loging_Error_RetomTypeParse, options.DeviceTypeString), Logging.LogLevelEnum.Error, needLocalization: true);
                    }
                    else
                    {
                        Logging.LogWriteLine(string.Format(_cli_localization.Loging_RetomTypeParse, retomType.ToString()), Logging.LogLevelEnum.Debug, needLocalization: true);
                        Info info = Info.GetInfo();
                        // Empties the list and puts in a single device of the parsed type, built
                        // with the index -1.
                        info.WorkingRetoms.RemoveRange(info.WorkingRetoms);
                        info.WorkingRetoms.Add(Retoms.GetRetom(retomType, -1));
                    }
                }

                if (!string.IsNullOrEmpty(options.DeviceCommunicationString))
                {
                    if (string.IsNullOrEmpty(options.DeviceCommunicationString))
                    {
                        Logging.LogWriteLine(string.Format(_cli_localization.Loging_Error_RetomConnectionTypeParse, options.DeviceCommunicationString), Logging.LogLevelEnum.Error, needLocalization: true);
                    }
                    else
                    {
                        Info info = Info.GetInfo();
                        // The connection settings apply only when exactly one device is working.
                        // That is always the case after a device type was given above, because the
                        // list was just replaced by one device.
                        if (info.WorkingRetoms.Count == 1)
                        {
                            // The expected format is "IP;address", "USB" or "COM". Only the IP
                            // form reads a second field. Any other first field, or an IP form
                            // without a valid address, leaves the connection type unchanged,
                            // although it is still logged.
                            string[] props = options.DeviceCommunicationString.Split(';');
                            if (props[0] == "IP" && props.Length > 1 && System.Net.IPAddress.TryParse(props[1], out System.Net.IPAddress address))
                            {
                                info.WorkingRetoms[0].Communication.ConnectionType = ConnectTypeEnum.ETHERNET;
                                info.WorkingRetoms[0].Communication.NET_IPAddress = address;
                            }
                            else if (props[0] == "USB")
                            {
                                info.WorkingRetoms[0].Communication.ConnectionType = ConnectTypeEnum.USB;
                            }
                            else if (props[0] == "COM")
                            {
                                info.WorkingRetoms[0].Communication.ConnectionType = ConnectTypeEnum.COM;
                            }

                            // Logs the connection type the device ends up with, which may be its
                            // earlier one when the string matched no form.
                            Logging.LogWriteLine(string.Format(_cli_localization.Loging_RetomConnectionTypeParse, info.WorkingRetoms[0].Communication.ConnectionType.ToString()), Logging.LogLevelEnum.Debug, needLocalization: true);
                        }
                    }
                }
            }

            // Falls back to the default pipe when no options were read or no GUID was given, and
            // only if this process does not run the server.
            if (_client == null && !MessageServer.IsServerStarted)
            {
                _client = new MessageClient(Constants.PipeName);

                if (_client.IsConnected)
                {
                    Logging.LogWriteLine(string.Format(_cli_localization.Loging_ConnectedToServerMessage, Constants.PipeName), Logging.LogLevelEnum.Debug, needLocalization: true);
                    Info.SetPool(_client);
                }
                else
                {
                    Logging.LogWriteLine(string.Format(_cli_localization.Loging_CanNOT_ConnectedToDefaultServerMessage, Constants.PipeName), Logging.LogLevelEnum.Error, needLocalization: true);
                }
            }

            // Logging is routed through the pipe only when a client actually connected. Otherwise
            // it keeps its own pool.
            if (_client != null && _client.IsConnected)
            {
                Logging.SetBasePool(_client);
                Logging.LogWriteLine(_cli_localization.Loging_PipeServerOK, Logging.LogLevelEnum.Debug, needLocalization: true);
            }

            Logging.LogWriteLine<MainWindow>(_cli_localization.Loging_StartApplication, Logging.LogLevelEnum.Info);


            // Subscribes to a static event for the life of the process, which keeps
            // _cli_localization in step with the language.
            LocalizationClassBase.LanguageChangedEvent += (sender, e) =>
            {
                _cli_localization = LanguageResource.GetResource(null);
            };
        }

        public MainWindow()
        {
            // Captured here, when the window is constructed.
            _ui = TaskScheduler.FromCurrentSynchronizationContext();

            // The ru-RU dictionary is added to the application resources by each new window. At
            // index 0 it has the lowest priority, because WPF searches merged dictionaries from
            // last to first.
            Uri uri = new Uri("/DranoVan;component/Windows/Resources/ru-RU/LocalizationDictionary.ru-RU.xaml", UriKind.Relative);
            LocalizationSharedResourceDictionary mergedDictionary = new LocalizationSharedResourceDictionary { Source = uri };
            Application.Current.Resources.MergedDictionaries.Insert(0, mergedDictionary);


            if (_splash != null)
            {
                Info info = Info.RetomInfo;
                if (info != null)
                {
                    // Each device overwrites RetomType, so the splash ends up showing the type of
                    // the last device in the list.
                    foreach (Retom retom in info.WorkingRetoms)
                        _splash.RetomType = retom.Type;


                    // A weak registration, so the device collection does not keep this window
                    // alive. Add events are forwarded to WorkingRetoms_CollectionChanged.
                    var retomChangedHandler = WeakEventHandler.Register<MainWindow, RetomCollection, NotifyCollectionChangedEventArgs>(
                         info.WorkingRetoms
                         , (s, eh) => new NotifyCollectionChangedEventHandler((s2, e2) => eh(s2, e2)), (s, eh) => s.CollectionChanged += (NotifyCollectionChangedEventHandler)eh, (s, eh) => s.CollectionChanged -= (NotifyCollectionChangedEventHandler)eh, this, 
                        (me, s, e) => me.WorkingRetoms_CollectionChanged(s,e));

                    // The handler is deregistered when the splash window closes. A splash that is
                    // not a Window keeps it registered.
                    if (_splash is Window window)
                    {
                        window.Closed += (s, e) =>
                        {
                            retomChangedHandler.Deregister();
                        };
                    }
                }
            }


            // The first load releases the splash thread, which then closes the splash screen.
            Loaded += (sender, e) =>
            {
                ResetSplashCreated.Set();
                Logging.LogWriteLine(_cli_localization.Loging_ApplicationLoadComplite, Logging.LogLevelEnum.Info, needLocalization: true);
            };

            DataContextChanged += (sender, e) =>
            {
                // The shortcuts of the previous view model no longer reach its commands.
                foreach (InputBinding binding in _viewModelInputBindings) InputBindings.Remove(binding);
                _viewModelInputBindings.Clear();

                // Any view model derived from MainWindowViewModel is accepted. Any other
                // DataContext, or null, clears MainViewModel and adds no shortcuts.
                if (e.NewValue != null && typeof(MainWindowViewModel).IsAssignableFrom(e.NewValue.GetType()))
                {
                    MainViewModel = (MainWindowViewModel)e.NewValue;
                    if (MainViewModel == null) return;

                    // Gives the view model its window and the shared client. The client may be
                    // null or not connected.
                    MainViewModel.Parent = this;
                    MainViewModel.SetPool(_client);

                    // The view model's language applies only without a connected server. With one,
                    // OnInitialized has already taken the language from the server.
                    if (!string.IsNullOrEmpty(MainViewModel.Language) && (_client == null || !_client.IsConnected))
                    {
                        if (_Localization == null) _Localization = new LocalizationClass(Resources);
                        _Localization.SetLanguage(MainViewModel.Language);
                    }

                    if (!string.IsNullOrEmpty(MainViewModel.Template))
                    {
                        if (_Localization == null) _Localization = new LocalizationClass(Resources);
                        _Localization.SetTemplate(MainViewModel.Template, true);
                    }

                    // Redraws after a possible language or template switch.
                    InvalidateVisual();

                    // For example, a WindowWidth of NaN or 0 becomes DefaultWidth, which is 525
                    // unless it was changed. The fallback is applied before the bindings below, so
                    // they never push NaN into Width.
                    if (double.IsNaN(MainViewModel.WindowWidth) || MainViewModel.WindowWidth < GlobalConstants.epsilon) MainViewModel.WindowWidth = DefaultWidth;
                    if (double.IsNaN(MainViewModel.WindowHeight) || MainViewModel.WindowHeight < GlobalConstants.epsilon) MainViewModel.WindowHeight = DefaultHeight;


                    // Each binding names the new view model as its Source, so window size,
                    // position and state follow that object in both directions.
                    Binding widthbinding = new Binding() { Source = e.NewValue, Path = new PropertyPath("WindowWidth"), Mode = BindingMode.TwoWay };
                    SetBinding(WidthProperty, widthbinding);

                    Binding heightbinding = new Binding() { Source = e.NewValue, Path = new PropertyPath("WindowHeight"), Mode = BindingMode.TwoWay };
                    SetBinding(HeightProperty, heightbinding);

                    Binding topbinding = new Binding() { Source = e.NewValue, Path = new PropertyPath("WindowTop"), Mode = BindingMode.TwoWay };
                    SetBinding(Window.TopProperty, topbinding);

                    Binding leftbinding = new Binding() { Source = e.NewValue, Path = new PropertyPath("WindowLeft"), Mode = BindingMode.TwoWay };
                    SetBinding(Window.LeftProperty, leftbinding);

                    Binding windowstatebinding = new Binding() { Source = e.NewValue, Path = new PropertyPath("WindowState"), Mode = BindingMode.TwoWay };
                    SetBinding(Window.WindowStateProperty, windowstatebinding);

                    // The shortcuts are kept in _viewModelInputBindings, so that the next
                    // DataContext removes them before it adds its own.
                    int firstViewModelInputBinding = InputBindings.Count;
                    // Ctrl with the numeric-keypad plus key starts, and Ctrl with the keypad minus
                    // key or F6 stops. F9 pauses and F4 clears.
                    InputBindings.Add(new KeyBinding(MainViewModel.StartCommand, Key.Add, ModifierKeys.Control));
                    InputBindings.Add(new KeyBinding(MainViewModel.StopCommand, Key.Subtract, ModifierKeys.Control));
                    InputBindings.Add(new KeyBinding(MainViewModel.StopCommand, Key.F6, ModifierKeys.None));
                    InputBindings.Add(new KeyBinding(MainViewModel.PauseCommand, Key.F9, ModifierKeys.None));
                    InputBindings.Add(new KeyBinding(MainViewModel.ClearCommand, Key.F4, ModifierKeys.None));

                    InputBindings.Add(new KeyBinding(MainViewModel.HardwareSettingsCommand, Key.H, ModifierKeys.Control));
                    InputBindings.Add(new KeyBinding(MainViewModel.ReportCommand, Key.G, ModifierKeys.Control));
                    InputBindings.Add(new KeyBinding(MainViewModel.FileSaveCommand, Key.S, ModifierKeys.Control));
                    InputBindings.Add(new KeyBinding(MainViewModel.FileOpenCommand, Key.O, ModifierKeys.Control));
                    InputBindings.Add(new KeyBinding(MainViewModel.FileNewCommand, Key.N, ModifierKeys.Control));
                    InputBindings.Add(new KeyBinding(MainViewModel.TestObjectCommand, Key.J, ModifierKeys.Control));
                    // Takes every binding added after the count saved above, which are exactly the
                    // eleven shortcuts just created.
                    _viewModelInputBindings.AddRange(InputBindings.Cast<InputBinding>().Skip(firstViewModelInputBinding));
                }
                else
                {
                    MainViewModel = null;
                }
            };

            // Manual placement lets the WindowTop and WindowLeft bindings decide where the window
            // opens.
            this.WindowStartupLocation = WindowStartupLocation.Manual;

            // F1 and the view model's help command (ApplicationCommands.Help on this window)
            // open the program's help through HelpProvider.
            HelpProvider.SetIsHelpProvider(this, true);

            // The three manipulation handlers together give pinch-zoom of the content, which
            // MainWindow_Loaded prepares.
            this.ManipulationStarting += MainWindow_ManipulationStarting;
            this.ManipulationDelta += MainWindow_ManipulationDelta;
            this.ManipulationCompleted += MainWindow_ManipulationCompleted;

            // When shutdown finishes, the view model, the client and Info are disposed. Dispose
            // removes this handler.
            Dispatcher.ShutdownFinished += Dispatcher_ShutdownFinished;
            Loaded += MainWindow_Loaded;
            Unloaded += MainWindow_Unloaded;
        }

        /// <summary>
        /// Keeps the splash screen showing the type of the device added last, for as long as the
        /// weak registration is active.
        /// </summary>
        private void WorkingRetoms_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (_splash != null)
                {
                    if (e.NewItems != null)
                    {
                        foreach (Retom retom in e.NewItems)
                            _splash.RetomType = retom.Type;
                    }
                }
            }
        }

        /// <summary>
        /// Closing the application's main window, or any window while none is set, shuts down the
        /// dispatcher. That raises ShutdownFinished, which leads to Dispatcher_ShutdownFinished.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (Application.Current.MainWindow == null || Application.Current.MainWindow.Equals(this))
            {
                Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Resource key of the title. A derived window overrides it to use another resource.
        /// </summary>
        protected virtual string GetTitleResourceName() { return "Window_Title"; }

        /// <summary>
        /// Returning false makes OnInitialized only refresh the visuals instead of switching the
        /// template dictionaries and checking for a theme.
        /// </summary>
        protected virtual bool SwitchTemplateDicitonaries() { return true; }

        protected override void OnInitialized(EventArgs e)
        {
            // Localization must exist before the language and template steps below, which run
            // before base.OnInitialized.
            if (_Localization == null) _Localization = new LocalizationClass(Resources);


            if (_client != null && _client.IsConnected)
            {
                // A connected server decides the language, so every client window uses the same
                // language.
                string localization = _client.GetLocalization();

                _Localization.SetLanguage(localization);
                Logging.LogWriteLine(string.Format(_cli_localization.Loging_SetLanguage, localization, 0), Logging.LogLevelEnum.Debug, needLocalization: true);

                // Later localization calls work through the server's pool.
                LocalizationClassBase.SetPool(_client);
            }

            if (SwitchTemplateDicitonaries())
            {

                LocalizationClass.ChangeTemplateMergedDictionaries(_Localization.GetParentElement(), Application.Current.Resources.MergedDictionaries);

                bool enableAppResources = false;
                // Looks for any application dictionary whose ResourceDictionaryName starts with
                // "Template-". Dictionaries without that key, or with another name, are skipped.
                for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
                {
                    var rd = Application.Current.Resources.MergedDictionaries[i];
                    if (rd.Contains("ResourceDictionaryName"))
                    {
                        if (!rd["ResourceDictionaryName"].ToString().StartsWith("Template-")) continue;
                        else
                        {
                            enableAppResources = true;
                            break;
                        }
                    }


                }
                // Without a template dictionary, Generic.xaml is put at the lowest priority, so
                // any dictionary added later still overrides its keys.
                if (!enableAppResources && AllowInsertApplicationResources) // try to insert
                {
                    if (Uri.TryCreate("/DranoVan;component/Themes/Generic.xaml", UriKind.RelativeOrAbsolute, out Uri uri))
                    {
                        SharedResourceDictionary sharedresourcenew = new SharedResourceDictionary();
                        // If loading the dictionary throws, the application resources are left
                        // unchanged.
                        try
                        {
                            sharedresourcenew.Source = uri;
                            Application.Current.Resources.MergedDictionaries.Insert(0, sharedresourcenew);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                _Localization.UpdateVisual();
            }

            // The handler is weak and registered with a null source, because TemplateChangedEvent
            // is static. A closed window can then be collected.
            WeakEventManager<LocalizationClassBase, EventArgs>.AddHandler(null, "TemplateChangedEvent", LocalizationClassBase_TemplateChangedEvent);

            base.OnInitialized(e);


            object title = TryFindResource(GetTitleResourceName());

            Binding titleBinding = BindingOperations.GetBinding(this, TitleProperty);
            MultiBinding titleMultiBinding = BindingOperations.GetMultiBinding(this, TitleProperty);

            // A title is generated only when Title is empty, the title resource exists, and Title
            // carries no binding or multi-binding.
            if (string.IsNullOrEmpty(Title) && TryFindResource(GetTitleResourceName()) != null            // Title attribute not defined first
                && titleBinding == null && titleMultiBinding == null)                                       // Title attribute binding not defined second
            {


                TitleConverter titleConverter = new TitleConverter { MainWindow = this };

                // The title shows whether this client is the master. A change from the server is
                // marshalled to the dispatcher, because MasterChangeEvent may be raised on another
                // thread.
                if (_client != null && _client.IsConnected)
                {
                    titleConverter.IsMaster = _client.IsMaster;
                    _client.MasterChangeEvent += (sender, e1) =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        { if (_client != null && titleConverter != null) titleConverter.IsMaster = _client.IsMaster; }));
                    };
                }
                else
                {
                    // Without a connected server, the window counts as master.
                    titleConverter.IsMaster = true;
                }

                this.Resources.Add("titleConverter", titleConverter);
                // Creates, through reflection, the same expression a DynamicResource reference
                // makes. The converter's Title then follows the resource when the language
                // changes.
                titleConverter.SetValue(TitleConverter.TitleProperty, Activator.CreateInstance(Type.GetType("System.Windows.ResourceReferenceExpression, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"), GetTitleResourceName()));

                // FileName has no Source and so reads from the window's DataContext.
                // IsAdvancedMode uses the DataContext held at this moment and does not follow a
                // later DataContext change.
                MultiBinding dp = new MultiBinding() { Converter = titleConverter };
                dp.Bindings.Add(new Binding() { Path = new PropertyPath("FileName") });
                dp.Bindings.Add(new Binding() { Path = new PropertyPath("Title"), Source = titleConverter });
                dp.Bindings.Add(new Binding() { Path = new PropertyPath("IsMaster"), Source = titleConverter });
                dp.Bindings.Add(new Binding() { Path = new PropertyPath("IsAdvancedMode"), Source = this.DataContext });
                SetBinding(TitleProperty, dp);
            }
        }

        public override void OnApplyTemplate()
        {
            // If no dictionary in this window's resources carries a ResourceDictionaryName key,
            // Generic.xaml is merged into the window itself before the template is applied.
            if (!this.Resources.MergedDictionaries.Any(x => x.Contains("ResourceDictionaryName")))
            {
                if (Uri.TryCreate("/DranoVan;component/Themes/Generic.xaml", UriKind.RelativeOrAbsolute, out Uri uri))
                {
                    SharedResourceDictionary sharedresourcenew = new SharedResourceDictionary();
                    // If the theme dictionary fails to load, the window keeps its current
                    // resources.
                    try
                    {
                        sharedresourcenew.Source = uri;
                        Resources.MergedDictionaries.Insert(0, sharedresourcenew);


                    }
                    catch
                    {

                    }
                }
            }
            base.OnApplyTemplate();
        }


        private void LocalizationClassBase_TemplateChangedEvent(object sender, EventArgs e)
        {
            // The application dispatcher is used because the event may come from any thread.
            Dispatcher dispatcher = Application.Current.Dispatcher;
            // Template changes can be raised from another thread. Changing the application's
            // dictionaries and applying the template must happen on the UI dispatcher.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                LocalizationClass.ChangeTemplateMergedDictionaries(_Localization.GetParentElement(), Application.Current.Resources.MergedDictionaries);
                ApplyTemplate();
                InvalidateVisual();
            }
            else
            {
                // Invoke is synchronous, so the raising thread waits until the template is
                // switched. The call runs this same method on the UI thread.
                dispatcher.Invoke(new Action(() => LocalizationClassBase_TemplateChangedEvent(sender, e)));
            }
        }

        /// <summary>
        /// Does nothing once the window is loaded. The splash window is created on the calling
        /// thread. The new thread only marshals Show and Close to that window's dispatcher and
        /// blocks in between until Loaded sets ResetSplashCreated.
        /// </summary>
        public void SplashScreenRun()
        {
            if (IsLoaded) return;

            _splash = new SplashScreenWindow(null); ;

            SplashThread = new Thread(() =>
            {
                if (_splash is Window splashWindow)
                {
                    splashWindow.Dispatcher.Invoke(() =>
                    {
                        splashWindow.Show();
                    });
                    ResetSplashCreated.WaitOne();

                    // The splash is disposed before it is closed, and _splash is cleared only
                    // after the close runs on the splash's dispatcher.
                    if (_splash is IDisposable) ((IDisposable)_splash).Dispose();

                    _ = splashWindow.Dispatcher.BeginInvoke(new Action(() => { splashWindow.Close(); _splash = null; }));
                }
            });

            // WPF objects need an STA thread. As a background thread, it does not keep the process
            // alive.
            SplashThread.SetApartmentState(ApartmentState.STA);
            SplashThread.IsBackground = true;
            SplashThread.Name = "Splash Screen";
            SplashThread.Start();
        }

        private void MainWindow_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // A gesture with no movement is cancelled, which lets WPF turn the touch into mouse
            // events, for example a tap into a click.
            if (e.TotalManipulation.Translation.X == 0 && e.TotalManipulation.Translation.Y == 0)
            {
                e.Cancel();
            }
            else
            {
            }
            e.Handled = true;
        }

        private void MainWindow_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Only an element with a LayoutTransform can be zoomed. Any other source cancels the
            // manipulation.
            if (!(e.OriginalSource is FrameworkElement frmelem) || frmelem.LayoutTransform == null) { e.Cancel(); return; }

            ScaleTransform scaleTransformationFactor = (ScaleTransform)frmelem.LayoutTransform;
            if (scaleTransformationFactor == null) { e.Cancel(); return; }

            // Damps the pinch to a tenth. A raw scale of 1.2 becomes 1.02, and 0.8 becomes 0.98.
            double scaleDiffX = e.DeltaManipulation.Scale.X > 1
                        ? (e.DeltaManipulation.Scale.X - 1) * 0.1 + 1
                        : 1 - (1 - e.DeltaManipulation.Scale.X) * 0.1;
            double scaleDiffY = e.DeltaManipulation.Scale.Y > 1
                ? (e.DeltaManipulation.Scale.Y - 1) * 0.1 + 1
                : 1 - (1 - e.DeltaManipulation.Scale.Y) * 0.1;

            // The product is not rounded, so the small damped steps add up over the gesture.
            double x = scaleTransformationFactor.ScaleX * scaleDiffX;
            double y = scaleTransformationFactor.ScaleY * scaleDiffY;
            // Leaving the 0.75 to 1.5 range cancels the gesture, but this step is still written
            // below. For example, 1.49 times 1.02 gives 1.5198, so the gesture stops at about
            // 1.52.
            if (x < 0.75 || y < 0.75 || x > 1.5 || y > 1.5) e.Cancel();

            scaleTransformationFactor.ScaleX = x;
            scaleTransformationFactor.ScaleY = y;

            e.Handled = true;
        }

        /// <summary>
        /// Single-finger gestures are allowed, and positions are measured relative to the window.
        /// </summary>
        private void MainWindow_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.IsSingleTouchEnabled = true;
            e.ManipulationContainer = this;
            e.Handled = false;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives the content the view model's saved scale and enables touch, so
            // ManipulationDelta has a ScaleTransform to work on. Without a MainWindowViewModel,
            // nothing is set.
            if (this.Content is FrameworkElement)
            {
                FrameworkElement bdr = this.Content as FrameworkElement;
                if (bdr == null || !(DataContext is MainWindowViewModel)) return;

                bdr.LayoutTransform = new ScaleTransform { CenterX = 0.5, CenterY = 0.5, ScaleX = ((MainWindowViewModel)DataContext).ScaleTransform, ScaleY = ((MainWindowViewModel)DataContext).ScaleTransform };
                bdr.IsManipulationEnabled = true;
            }
        }

        private void MainWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the localization dictionaries found in the window's own resources. The ones
            // inserted into the application resources are not in this list.
            DockingControl.DockManager.DisposeAttachedInstances(this);

            foreach (var dictionary in Resources.MergedDictionaries.OfType<LocalizationSharedResourceDictionary>().ToArray())
            {
                Resources.MergedDictionaries.Remove(dictionary);
            }
        }


        /// <summary>
        /// The DataContext is disposed when it implements IDisposable. The shared client and
        /// Info.RetomInfo are disposed only while isEnableFindPlugins is true.
        /// </summary>
        protected void Dispatcher_ShutdownFinished(object sender, EventArgs e)
        {
            IDisposable d = DataContext as IDisposable;
            if (d != null) d.Dispose();

            Logging.LogWriteLine(_cli_localization.Loging_CloseApplication, Logging.LogLevelEnum.Debug, needLocalization: true);

            if(isEnableFindPlugins)
            {
                if (_client != null) _client.Dispose();
                _client = null;
                if(Info.RetomInfo != null) Info.RetomInfo.Dispose();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The view model sees the event first, so it can set e.Cancel before base.OnClosing
            // raises Closing.
            if (DataContext is MainWindowViewModel) ((MainWindowViewModel)DataContext).OnClosing(e);
            base.OnClosing(e);
        }

        #region IDisposable Support
        private bool disposedValue = false; // Для определения избыточных вызовов

        /// <summary>
        /// Disposing only detaches the shutdown handler. Calls after the first one do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Dispatcher.ShutdownFinished -= Dispatcher_ShutdownFinished;
                }
                disposedValue = true;
            }
        }

        public void Dispose() => Dispose(true);
        #endregion
    }
}
