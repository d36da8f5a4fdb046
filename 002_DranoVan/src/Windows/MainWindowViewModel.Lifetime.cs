/*
 * Part of the main window view model that connects display toggles, RetomInfo events and the
 * advanced-mode flag shared over a client/server pool. Display properties keep no fields of their
 * own: they read and write _mainWindowModel or shared singletons, and raise change notification
 * only when the value really differs. MainWindowViewModel_RetomInfo needs _retomInfo to be
 * assigned first. It attaches the handlers, then runs the remaining setup steps. Dispose detaches
 * from the message client, hands RetomInfo teardown to MainWindowViewModel_RetomInfo_Dispose, and
 * then calls the base class.
 */
using System;
using System.Windows;
using System.ComponentModel;
using CalvaZa;
using CalvaZa.Log;
using CalvaZa.Tools;
using CalvaZa.Tools.Linq;
using DranoVan.Threading;
using DranoVan.Tools;
using DranoVan.Windows.Base;
using DranoVan.Windows.Model;
using RetDriver.Driver;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Commands;
using RetDriver.Info.Find;
using RetDriver.Info.Mms;
using System.CodeDom;
using System.Windows.Threading;
using System.Windows.Forms;
using RetDriver.Server;
using DranoVan.Threading.Communication.Client;
using DranoVan.Threading.Communication.Server;
using DranoVan.Windows.Resources;
using Window = System.Windows.Window;

namespace DranoVan.Windows
{
    public abstract partial class MainWindowViewModel : Base.ViewModelBase
    {
        #region Events

        #endregion

        #region Properties

        /// <summary>
        /// Stored only in _mainWindowModel. The inequality check stops a repeated set, such as a
        /// binding writing back the same value, from raising a second notification.
        /// </summary>
        public bool IsShowTableHeaders
        {
            get { return _mainWindowModel.IsShowTableHeaders; }
            set
            {
                if (IsShowTableHeaders != value)
                {
                    _mainWindowModel.IsShowTableHeaders = value;
                    RaisePropertyChanged("IsShowTableHeaders");
                }
            }
        }

        public bool IsGroupingItems
        {
            get { return _mainWindowModel.IsGroupingItems; }
            set
            {
                if (IsGroupingItems != value)
                {
                    _mainWindowModel.IsGroupingItems = value;
                    RaisePropertyChanged("IsGroupingItems");
                }
            }
        }
        /// <summary>
        /// Besides the model, the value is also copied into the ProperyManager singleton, so both
        /// hold the same value after a change made through this setter. A change written directly
        /// to _mainWindowModel is not copied.
        /// </summary>
        public bool IsSmallHeaders
        {
            get { return _mainWindowModel.IsSmallHeaders; }
            set
            {
                if (IsSmallHeaders != value)
                {
                    _mainWindowModel.IsSmallHeaders = value;
                    Windows.Core.ProperyManager.Instance.IsSmallHeaders = value;
                    RaisePropertyChanged("IsSmallHeaders");
                }
            }
        }
        /// <summary>
        /// Backed only by the ToolTipExtension singleton, not by _mainWindowModel, so any other
        /// code that reads that singleton sees the same flag.
        /// </summary>
        public bool IsShowToolTips
        {
            get { return Windows.Core.ToolTipExtension.Instance.IsShowToolTips; }
            set
            {
                if (IsShowToolTips != value)
                {
                    Windows.Core.ToolTipExtension.Instance.IsShowToolTips = value;
                    RaisePropertyChanged("IsShowToolTips");
                }
            }
        }

        /// <summary>
        /// Инициализация прогресс бара
        /// </summary>
        public TestProgressBar ProgressBar
        {
            get { return _testProgressBar; }
        }

        /// <summary>
        /// Matches every template's FullPath against LocalizationClassBase.Template. A match is
        /// selected and every other template is cleared. If several entries share the path, all of
        /// them become selected. If none match, every entry ends up unselected.
        /// </summary>
        void LocalizationClassBase_TemplateChangedEvent(object sender, EventArgs e)
        {
            for (int i = 0; i < _templateList.Count; i++)
            {
                _templateList[i].IsSelected = _templateList[i].FullPath == LocalizationClassBase.Template;
            }
        }

        /// <summary>
        /// Returns false unless Parent is a MainWindow, so before a parent is set both IsLanguageRu
        /// and IsLanguageEn report false.
        /// </summary>
        public bool IsLanguageRu
        {
            get
            {
                if (Parent != null && Parent is MainWindow)
                    return ((MainWindow)Parent).Localization.IsRu();
                return false;
            }
        }

        public bool IsLanguageEn
        {
            get
            {
                if (Parent != null && Parent is MainWindow)
                    return ((MainWindow)Parent).Localization.IsEn();
                return false;
            }
        }

        /// <summary>
        /// Throws at once when _retomInfo is null, so none of the subscriptions below or the setup
        /// calls at the end run.
        /// </summary>
        private void MainWindowViewModel_RetomInfo()
        {
            if (_retomInfo == null)
            {
                throw new Exception("Не удалось создать класс RetomInfo");
            }

            _retomInfo.RetomEvent += OnRetomEvent;
            // RetomInfo receives a delegate that forwards each action to this view model's Invoke.
            _retomInfo.DispatcherFunction = arg => Invoke(arg);
            _retomInfo.RetomFaults += RetomDriver_OnFaultEvent;
            _retomInfo.MmsFaults += RetomInfo_MmsFaults;
            _retomInfo.MmsStateChanged += RetomInfo_MmsStateChanged;
            _retomInfo.SyncStateChanged += RetomInfo_SyncStateChanged;
            _retomInfo.InfoChangeEvent += RetomInfo_InfoChangeEvent;
            _retomInfo.StartEvent += RetomInfo_StartEvent;
            _retomInfo.StopEvent += RetomInfo_StopEvent;
            
            // Only retoms already in WorkingRetoms get the ADC handler here. Later changes to that
            // collection reach OnWorkingRetomCollectionChanged through the next subscription.
            foreach (Retom item in _retomInfo.WorkingRetoms) item.RetomADCEvent += Retom_RetomADCEvent;
            _retomInfo.WorkingRetoms.CollectionChanged += OnWorkingRetomCollectionChanged;
            _retomInfo.VirtualAnalogInputChanels.CollectionChanged += OnAnalogInputsCollectionChanged;
            _retomInfo.VirtualAnalogOutputChanels.CollectionChanged += OnAnalogOutputsCollectionChanged;
            _retomInfo.VirtualDigitalInputs.CollectionChanged += OnDigitalInputsCollectionChanged;
            _retomInfo.VirtualDigitalOutputs.CollectionChanged += OnDigitalOutputsCollectionChanged;

            _retomInfo.ProgressChanged += RetomInfo_ProgressChanged;
            _retomInfo.InfoChangeCompliteLoadEvent += RetomInfo_InfoChangeCompliteLoadEvent;

            // These setup calls run after every subscription above, so any event they raise while
            // working already reaches its handler.
            InitWaitingDialog();
            LoadFinderPlugins();
            UpdateRetomInfoSupportState();
            InitLocalHardwareSettings();
        }

        #endregion

        #region Commands

        #endregion

        #region Private Methods

        /// <summary>
        /// Setting a WPF Window as parent also records the monitor it is on, found through its
        /// native handle with Screen.FromHandle. For any other value, or null, _currentScreen keeps
        /// its previous value.
        /// </summary>
        [CalvaZa.NotifyPropertyChanged.NoMagic]
        public override object Parent
        {
            get => base.Parent;
            set
            {
                base.Parent = value;
                if (base.Parent != null && base.Parent is Window)
                {
                    var helper = new System.Windows.Interop.WindowInteropHelper(base.Parent as Window);
                    _currentScreen = Screen.FromHandle(helper.Handle);
                }
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Order matters here: the client handlers are removed first, then the RetomInfo
        /// subscriptions, then the base class disposes. GetClient may return null, and in that case
        /// there is nothing to detach.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            var client = MessageClient.GetClient();
            if (client != null)
            {
                client.ServerBusyEvent -= Client_ServerBusyEvent;
                client.ServerFreeEvent -= Client_ServerFreeEvent;
            }
            
            MainWindowViewModel_RetomInfo_Dispose(disposing);

            base.Dispose(disposing);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Вызывется в процессе закрытия приложения
        /// </summary>
        public virtual void OnClosing(CancelEventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// In design mode this returns before _pool is touched. With a pool, a delegate is
        /// installed only where none exists yet, so an existing one is kept. With null, _pool stays
        /// null, and the server from MessageServer.GetServer has both of its delegates overwritten
        /// unconditionally.
        /// </summary>
        internal void SetPool(IMainWindowVMClientServer pool)
        {
            if (CalvaZa.Tools.DesignMode.IsInDesignMode)
                return;

            _pool = pool;
            if (_pool != null)
            {
                if (_pool.SetAdvancedModeAction == null)
                {
                    // The update of the model and the notification both run inside Invoke,
                    // whatever thread the pool calls this delegate from.
                    _pool.SetAdvancedModeAction = (param, sender) =>
                    {
                        Invoke(() =>
                        {

                            _mainWindowModel.IsAdvancedMode = param;
                            RaisePropertyChanged(() => IsAdvancedMode);
                        });
                    };
                }

                if (_pool.GetAdvancedModeFunction == null)
                {
                    _pool.GetAdvancedModeFunction = () => _mainWindowModel.IsAdvancedMode;
                }

                // Only a connected client pulls the current advanced mode from the pool. A server,
                // or a pool that is not connected, keeps the local value.
                if (_pool.IsConnected && _pool.IsClient)
                {
                    _mainWindowModel.IsAdvancedMode = _pool.GetAdvancedMode();
                    RaisePropertyChanged(() => IsAdvancedMode);
                }
            }
            else
            {
                pool = MessageServer.GetServer();
                if (pool != null)
                {
                    pool.SetAdvancedModeAction = (param, sender) =>
                    {
                        Invoke(() =>
                        {

                            _mainWindowModel.IsAdvancedMode = param;
                            RaisePropertyChanged(() => IsAdvancedMode);
                        });
                    };
                    pool.GetAdvancedModeFunction = () => _mainWindowModel.IsAdvancedMode;
                }
            }
        }

        /// <summary>
        /// Pairs a string key with an arbitrary object item.
        /// </summary>
        struct ChangeKeyStruct
        {
            public string Key { get; set; }
            public object Item { get; set; }
        }

        /// <summary>
        /// Класс контроллера прогресс бара тестов
        /// </summary>
        public class TestProgressBar : CalvaZa.NotifyPropertyChanged.PropertyChangedBase
        {
            /// <summary>
            /// Nullable fields let "not set" differ from zero. All four stay null until first
            /// assigned, so a bound bar can show nothing instead of 0 of 0.
            /// </summary>
            private string _testDefenition;
            private int? _testsCount;
            private int? _currentTestIndex;
            private double? _testValue;

            #region Properties

            /// <summary>
            /// Each property uses the same pattern: compare, store, then notify with nameof, so
            /// renaming a property keeps its notification string correct.
            /// </summary>
            public string TestDefenition
            {
                get => _testDefenition;
                set
                {
                    if (_testDefenition != value)
                    {
                        _testDefenition = value;
                        RaisePropertyChanged(nameof(TestDefenition));
                    }
                }
            }

            public int? TestsCount
            {
                get => _testsCount;
                set
                {
                    if (_testsCount != value)
                    {
                        _testsCount = value;
                        RaisePropertyChanged(nameof(TestsCount));
                    }
                }
            }

            public int? CurrentTestIndex
            {
                get => _currentTestIndex;
                set
                {
                    if (_currentTestIndex != value)
                    {
                        _currentTestIndex = value;
                        RaisePropertyChanged(nameof(CurrentTestIndex));
                    }
                }
            }

            /// <summary>
            /// The comparison uses double equality. Because NaN never equals NaN, assigning NaN
            /// again raises a notification every time, while assigning 0.5 twice raises it only
            /// once.
            /// </summary>
            public double? TestValue
            {
                get => _testValue;
                set
                {
                    if (_testValue != value)
                    {
                        _testValue = value;
                        RaisePropertyChanged(nameof(TestValue));
                    }
                }
            }
            #endregion
        }
    }
}
